using System.Collections.Generic;

namespace MelvoZa.Common.HttpRequest
{
    /// <summary>
    /// The answer of another server's API: Code 0 when it answered with HTTP success, the raw text, and the
    /// text read as a JSON object (null when it is not one).
    /// </summary>
    public class ApiResult
    {
        public int Code { get; set; }

        public string RawData { get; set; }

        public Dictionary<string, object> Dict { get; set; }
    }
}
