using MelvoZa.S3.Model;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MelvoZa.S3.Helper
{
    /// <summary>
    /// Writes the S3 answers as the S3 XML documents, and reads the XML bodies of S3 requests.
    /// </summary>
    public static class S3XMLHelper
    {
        public const string S3Namespace = "http://s3.amazonaws.com/doc/2006-03-01/";

        /// <summary>
        /// The answer as an S3 XML document (an error document has no namespace, the others have S3's).
        /// </summary>
        public static string XmlSerialize(this object result)
        {
            var serializer = new XmlSerializer(result.GetType(), result is S3ErrorResult ? null : S3Namespace);
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, result);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The keys (and the Quiet flag) of a multiple-object delete body.
        /// </summary>
        public static S3DeleteObjectsRequest XmlDeserializeDeleteObjectsRequest(string content)
        {
            XElement delete = XElement.Parse(content);
            var request = new S3DeleteObjectsRequest();
            request.Quiet = delete.Elements().Any(e => e.Name.LocalName == "Quiet" && e.Value.Trim().ToLower() == "true");
            request.Keys = delete.Elements().Where(e => e.Name.LocalName == "Object")
                .Select(o => o.Elements().FirstOrDefault(e => e.Name.LocalName == "Key")?.Value)
                .Where(k => !string.IsNullOrEmpty(k)).ToList();
            return request;
        }
    }
}
