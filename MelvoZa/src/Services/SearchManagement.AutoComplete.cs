using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Dto.Org;
using MelvoZa.Package.ElasticSearch;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Services
{
    /// <summary>
    /// The virtual drive's search as the user types: the files named like the text that the user may read.
    /// </summary>
    public partial class SearchManagement
    {
        /// <summary>
        /// Up to ten files whose name holds fileName and that the user may read, as JSON
        /// {"ResultCode", "AutoCompletes": [{"FileId", "FileName"}]}; the keyword in each name is put between
        /// preTag and postTag.
        /// </summary>
        public string AutoCompleteSearch(string token, string fileName, string keyWord, string preTag, string postTag, string lang)
        {
            var found = new List<object>();
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo _);
            if (result == (int)EDocErrorCode.Success && !string.IsNullOrEmpty(fileName))
            {
                string term = System.Text.RegularExpressions.Regex.Replace(fileName.ToLowerInvariant(), @"[+\-=&|><!(){}\[\]^""~:\\/\s*?]", @"\$0");
                var body = new JObject { ["size"] = 10, ["query"] = new JObject { ["query_string"] = new JObject { ["query"] = $"filename:*{term}*" } } };
                foreach (JObject hit in ESClientProvider.GetESSearchClient().SearchByJson("file", body.ToString(), out _))
                {
                    int fileId = (int)hit["fileid"];
                    _instance.EDoc2FileManagement.CalculatePermission(token, fileId, out int permission);
                    if ((permission & 1) != 0)
                    {
                        string name = (string)hit["filename"];
                        found.Add(new { FileId = fileId, FileName = string.IsNullOrEmpty(keyWord) ? name : System.Text.RegularExpressions.Regex.Replace(name, System.Text.RegularExpressions.Regex.Escape(keyWord), m => preTag + m.Value + postTag, System.Text.RegularExpressions.RegexOptions.IgnoreCase) });
                    }
                }
            }
            return JsonConvert.SerializeObject(new { ResultCode = result, AutoCompletes = found });
        }
    }
}
