using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace MelvoZa.Common
{
    /// <summary>
    /// XML reading and writing helpers.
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

        /// <summary>
        /// The item as XML, with its declaration naming the encoding.
        /// </summary>
        public static string XmlSerialize<T>(T item, Encoding encoding)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream, encoding))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, item);
                }
                return encoding.GetString(stream.ToArray()).TrimStart('\uFEFF');
            }
        }
    }
}
