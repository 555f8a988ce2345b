namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The customised attributes of an organisation object.
    /// </summary>
    public class MetadataInfo
    {
        public string ObjectId { get; set; }

        public MetadataType Type { get; set; }

        public MetadataObject Value { get; set; }
    }
}
