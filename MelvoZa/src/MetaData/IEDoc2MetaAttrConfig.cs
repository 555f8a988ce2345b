namespace MelvoZa.MetaData
{
    /// <summary>
    /// The settings of an attribute: whether a value is required, its default and its configuration XML
    /// (metaAttrConfig/metaAttrConfigItem label and text pairs).
    /// </summary>
    public class IEDoc2MetaAttrConfig
    {
        public int AttrId { get; set; }

        public bool AttrMandatory { get; set; }

        public string AttrDefaultValue { get; set; }

        public string AttrConfig { get; set; }
    }
}
