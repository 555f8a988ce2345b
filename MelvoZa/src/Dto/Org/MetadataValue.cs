namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One metadata value.
    /// </summary>
    public class MetadataValue : IMetadataValue
    {
        public MetadataValue(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
