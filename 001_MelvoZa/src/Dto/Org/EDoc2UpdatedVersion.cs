namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A client package offered for download, with its picture.
    /// </summary>
    public class EDoc2UpdatedVersion
    {
        public byte[] Image { get; set; }

        public string VersionNumber { get; set; }

        public System.DateTime ReleaseTime { get; set; }
    }
}
