namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The customised attributes of an organisation object.
    /// </summary>
    public class MetadataInfo
    {
        public MetadataObject Value { get; set; }
    }
}
