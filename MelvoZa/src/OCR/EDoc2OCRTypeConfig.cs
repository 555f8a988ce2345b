using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoZa.OCR
{
    /// <summary>
    /// One field of an OCR type's configuration, with the values the configuration gives it.
    /// </summary>
    public class EDoc2OCRTypeConfig
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; } = new Dictionary<string, JToken>();
    }
}
