/*
 * Re-encodes a text stream as UTF-8 when the filter context has an Encode value and noTranscode is
 * off. It detects the source encoding with TxtFileEncoding, reads the whole text and writes it
 * into a new memory stream, rewound to the start. Otherwise the input stream is returned as is.
 */
using System.IO;
using System.Text;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 文本转码过滤器
    /// </summary>
    public class TextFilter : IfilterStream
    {
        public FileHandle FilterContext
        {
            get;
            set;
        }

        public Stream filterStream(Stream stream)
        {
            if (string.IsNullOrEmpty(FilterContext.Encode) || FilterContext.noTranscode)
            {
                return stream;
            }

            Encoding ecd = TxtFileEncoding.GetEncoding(stream);
            MemoryStream resultStream = new MemoryStream();
            // Encoding detection reads through the whole stream and leaves it at the end, so it
            // has to be rewound before the text is read.
            stream.Position = 0;
            using (StreamReader sr = new StreamReader(stream, ecd))
            {
                string readText = sr.ReadToEnd();
                // The output is written as UTF-8 whatever encoding was detected for the source.
                StreamWriter sw = new StreamWriter(resultStream, Encoding.UTF8);
                sw.Write(readText);
                sw.Flush();
            }
            resultStream.Position = 0;
            return resultStream;
        }
    }
}
