using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoZa.OCR
{
    /// <summary>
    /// One item of an OCR type's image configuration, with the values the configuration gives it.
    /// </summary>
    public class Edoc2OCRImageConfigOutModel
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; } = new Dictionary<string, JToken>();
    }
}
