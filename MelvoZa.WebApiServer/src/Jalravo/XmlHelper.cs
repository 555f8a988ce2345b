using System.Xml;

namespace Jalravo
{
    /// <summary>
    /// Reads values out of XML nodes.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// The node's attribute value; defaultValue when the node has no such attribute.
        /// </summary>
        public static string GetAttributeValue(XmlNode node, string attributeName, string defaultValue)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[attributeName];
            return attribute == null ? defaultValue : attribute.Value;
        }

        /// <summary>
        /// The text of the node's first child element of that name; defaultValue when there is none.
        /// </summary>
        public static string GetChildNodeValue(XmlNode node, string childName, string defaultValue)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.LocalName == childName)
                {
                    return child.InnerText;
                }
            }
            return defaultValue;
        }
    }
}
