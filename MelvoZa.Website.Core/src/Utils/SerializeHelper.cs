/*
 * Converts objects to and from XML strings with XmlSerializer, and to and from JSON strings with
 * Newtonsoft.Json's default settings; every method is static and keeps no state between calls.
 */
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace MelvoZa.Website.Utils
{
    public class SerializeHelper
    {
        public static string ToXml<T>(T item)
        {
            // Uses the runtime type rather than T, so a derived instance serializes with its own
            // members; a null item throws here.
            XmlSerializer serializer = new XmlSerializer(item.GetType());
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                serializer.Serialize(writer, item);
                return sb.ToString();
            }
        }

        public static T FromXml<T>(string str)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Input containing a DTD is rejected rather than processed, and no external resources
            // are resolved.
            using (XmlReader reader = new XmlTextReader(new StringReader(str)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
            {
                return (T)serializer.Deserialize(reader);
            }
        }
        
        /// <summary>
        /// JSON 序列化
        /// </summary>
        public static string JSONSerialize<T>(T t)
        {
            return JsonConvert.SerializeObject(t);
        }
        /// <summary>
        /// JSON 反序列化
        /// </summary>
        public static T JSONDeserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
