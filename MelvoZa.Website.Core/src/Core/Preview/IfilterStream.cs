using System.IO;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// A filter a file's stream passes through before it is sent (such as a watermark).
    /// </summary>
    public interface IfilterStream
    {
        FileHandle FilterContext { get; set; }

        /// <summary>
        /// The filtered stream; the stream passed in when nothing is to change.
        /// </summary>
        Stream filterStream(Stream stream);
    }
}
