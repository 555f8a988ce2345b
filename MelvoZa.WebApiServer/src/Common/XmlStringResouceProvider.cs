/*
 * Loads a string resource XML file once into a name-to-value dictionary and answers lookups from
 * it. The constructor selects every item element, at any depth, in the root element's namespace,
 * and reads each item's name attribute and value child. GetString then returns the stored value,
 * or the name itself when nothing is stored under it.
 */
using Jalravo;
using MelvoZa.Dto.Org;
using System.Collections.Generic;
using System.Xml;

namespace MelvoZa.WebApiServer.Common
{
    /// <summary>
    /// 字符串资源Provider
    /// </summary>
    public class XmlStringResouceProvider : IStringResouceProvider
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="xmlPath">XML字符串资源文件路径</param>
        public XmlStringResouceProvider(string xmlPath)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(xmlPath);

            XmlNamespaceManager manager = new XmlNamespaceManager(xmlDocument.NameTable);
            // Binding the prefix to the root's namespace lets the XPath find item elements
            // declared in that same namespace.
            manager.AddNamespace("sr", xmlDocument.DocumentElement.NamespaceURI);
            XmlNodeList items = xmlDocument.DocumentElement.SelectNodes("//sr:item", manager);

            _resource = new Dictionary<string, string>();

            string name = string.Empty;
            string value = string.Empty;

            foreach (XmlNode item in items)
            {
                name = XmlHelper.GetAttributeValue(item, "name", string.Empty);
                value = XmlHelper.GetChildNodeValue(item, "value", string.Empty);

                // Indexer assignment instead of Add, so a repeated name keeps the last value
                // rather than throwing.
                _resource[name] = value;
            }
        }

        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="name">字符串名称</param>
        /// <returns>字符串</returns>
        public string GetString(string name)
        {
            if (_resource.ContainsKey(name))
            {
                return _resource[name];
            }

            // An unknown name comes back as itself, so callers get visible text rather than null.
            return name;
        }

        /// <summary>
        /// 字符串资源
        /// </summary>
        private Dictionary<string, string> _resource;
    }
}
