/*
 * Maps an XML document for XmlSerializer: a metaAttrConfig root holds groups, and each group holds
 * label and text pairs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelvoZa.Website.WebControls
{
    [XmlRoot("metaAttrConfig")]
    public class MetaAttrConfig
    {
        /// <summary>
        /// XmlElement on a list makes each entry a repeated sibling element with no wrapping
        /// element.
        /// </summary>
        [XmlElement("metaAttrConfigItems")]
        public List<MetaAttrConfigItems> MetaAttrConfigItems { get; set; }
    }

    public class MetaAttrConfigItems
    {
        [XmlElement("metaAttrConfigItem")]
        public List<MetaAttrConfigItem> MetaAttrConfigItem { get; set; }
    }

    public class MetaAttrConfigItem
    {
        /// <summary>
        /// An absent element leaves the property null.
        /// </summary>
        [XmlElement("metaAttrConfigItemLabel")]
        public string MetaAttrConfigItemLabel { get; set; }

        [XmlElement("metaAttrConfigItemText")]
        public string MetaAttrConfigItemText { get; set; }
    }
}
