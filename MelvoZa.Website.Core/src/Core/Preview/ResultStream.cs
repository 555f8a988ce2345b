/*
 * Carries a content stream together with its content type and file extension, so they can be
 * returned as one result.
 */
using System.IO;

namespace MelvoZa.Website.Core.Preview
{
    public class ResultStream
    {
        public Stream StreamData
        {
            get;
            set;
        }
        public string ContentType
        {
            get;
            set;
        }
        public string FileExtName
        {
            get;
            set;
        }
    }
}
