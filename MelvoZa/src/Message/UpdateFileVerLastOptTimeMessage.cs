namespace MelvoZa.Message
{
    /// <summary>
    /// A file version was used (previewed) in a region: its last operation time moves to now.
    /// </summary>
    public class UpdateFileVerLastOptTimeMessage
    {
        public UpdateFileVerLastOptTimeMessage(int fileVerId, int regionId)
        {
            FileVerId = fileVerId;
            RegionId = regionId;
        }

        public int FileVerId { get; private set; }

        public int RegionId { get; private set; }
    }
}
