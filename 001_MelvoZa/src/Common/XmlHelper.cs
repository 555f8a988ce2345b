using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace MelvoZa.Common
{
    /// <summary>
    /// XML reading helpers.
    /// </summary>
    public static class XmlHelper
    {
        public static T XmlDeserialize<T>(string xml, Encoding encoding)
        {
            using (var stream = new MemoryStream(encoding.GetBytes(xml)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
