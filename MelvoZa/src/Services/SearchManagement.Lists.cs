using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Package.ElasticSearch;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Services
{
    /// <summary>
    /// The searches of the result lists: a query (a search JSON body, or query_string text) over the index "file"
    /// or "folder", one page of the hits as the document lists show them.
    /// </summary>
    public partial class SearchManagement
    {
        public int FileSearch(string token, string searchString, int docViewId, string argsXml, int startNum, int pageSize, ref int endNum, ref IDocListInfo docListInfo, string searchType)
        {
            long total = 0;
            int result = FileSearch(token, searchString, searchType, argsXml, docViewId, ref total, ref docListInfo, null, pageSize, startNum);
            endNum = (int)total;
            return result;
        }

        /// <summary>
        /// The hits that the user may read from startNum (from 0) on, at most pageSize of them (without one: as many as the query's size or
        /// the search server's default), and how many the query finds (endNum);
        /// searchType "Folder" searches the folders, anything else the files. settings are added to the list's.
        /// </summary>
        public int FileSearch(string token, string searchString, string searchType, string argsXml, int docViewId, ref long endNum, ref IDocListInfo docListInfo, Dictionary<string, object> settings, int pageSize, int startNum)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            bool folders = string.Equals(searchType, "Folder", StringComparison.OrdinalIgnoreCase);
            JObject body = Readable(user.IdentityId, QueryBody(searchString), searchType, f => true);
            body["from"] = Math.Max(startNum, 0);
            if (pageSize > 0)
            {
                body["size"] = pageSize;
            }
            IList<JObject> hits = ESClientProvider.GetESSearchClient().SearchByJson(folders ? "folder" : "file", body.ToString(), out endNum);
            List<int> ids = hits.Select(h => (int)(folders ? h["folderid"] : h["fileid"])).Where(id => folders || MayRead(user.IdentityId, id)).ToList();
            result = _instance.DocumentManagement.GetSearchList(folders ? ids : new List<int>(), folders ? new List<int>() : ids, out docListInfo);
            docListInfo.Settings["docViewId"] = docViewId;
            docListInfo.Settings["totalCount"] = endNum;
            foreach (KeyValuePair<string, object> setting in settings ?? new Dictionary<string, object>())
            {
                docListInfo.Settings[setting.Key] = setting.Value;
            }
            return result;
        }

        /// <summary>
        /// The query restricted to what the user may read below the top folder: the files of the folders (for
        /// searchType "Folder": the folders) on which the user holds the read bit.
        /// </summary>
        public string BuildQueryByPermTree(int userId, int topFolderId, string query, string searchType)
        {
            _instance.DocumentManagement.GetFolderById(topFolderId, out IEDoc2Folder top);
            string below = top?.FolderPath + "\\";
            return Readable(userId, QueryBody(query), searchType, f => top != null && (f.FolderId == topFolderId || f.FolderPath.StartsWith(below))).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// The search body restricted to the files (for searchType "Folder": the folders) of the folders that inTree takes
        /// and on which the user holds the read bit.
        /// </summary>
        private JObject Readable(int userId, JObject body, string searchType, Func<MelvoZa.Data.DataEntities.DmsFolderDataEntity, bool> inTree)
        {
            var folderIds = new JArray(_instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted).Where(inTree)
                .Where(folder => (_instance.PermModule.DocPermCalculator.CalculateFolderPerm(folder.FolderId, folder.FolderPath, folder.FolderCreateOperator, userId) & 1) != 0).Select(f => f.FolderId));
            string field = string.Equals(searchType, "Folder", StringComparison.OrdinalIgnoreCase) ? "folderid" : "parentfolderid";
            body["query"] = new JObject
            {
                ["bool"] = new JObject
                {
                    ["must"] = body["query"] ?? new JObject { ["match_all"] = new JObject() },
                    ["filter"] = new JObject { ["terms"] = new JObject { [field] = folderIds } }
                }
            };
            return body;
        }

        /// <summary>
        /// Whether the user holds the read bit on the file (its own permissions and security level included).
        /// </summary>
        private bool MayRead(int userId, int fileId)
        {
            int permission = 0;
            _instance.DocumentManagement.GetFileUserPermission(userId, fileId, ref permission);
            return (permission & 1) != 0;
        }

        /// <summary>
        /// The documents that a search given as its JSON body finds, and how many there are.
        /// </summary>
        public int GetSearchData<T>(string index, string json, out IList<T> list, out long total) where T : class
        {
            list = ESClientProvider.GetESSearchClient().SearchByJson(index, json, out total).Select(h => h.ToObject<T>()).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Up to ten names ("filename", "foldername") or tags ("filetag") of the files or folders below the folder that
        /// hold the keyword and that the signed-in user may read.
        /// </summary>
        public List<string> GetSuggestSearch(string token, string field, string keyword, int folderId)
        {
            if (_instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user) != (int)EDocErrorCode.Success)
            {
                return new List<string>();
            }
            bool folders = field == "foldername";
            string term = System.Text.RegularExpressions.Regex.Replace(keyword.ToLowerInvariant(), @"[+\-=&|><!(){}\[\]^""~:\\/\s*?]", @"\$0");
            var body = new JObject
            {
                ["size"] = 10,
                ["query"] = new JObject { ["query_string"] = new JObject { ["query"] = $"{field}:*{term}* AND {(folders ? "folderpath" : "filepath")}:({folderId})", ["default_operator"] = "AND" } }
            };
            return ESClientProvider.GetESSearchClient().SearchByJson(folders ? "folder" : "file", BuildQueryByPermTree(user.IdentityId, folderId, body.ToString(), folders ? "Folder" : "File"), out _)
                .Where(h => folders || MayRead(user.IdentityId, (int)h["fileid"])).Select(h => (string)h[field]).Where(v => !string.IsNullOrEmpty(v)).Distinct().ToList();
        }

        /// <summary>
        /// Keeps in the index "hotword" how often the user searched for the word.
        /// </summary>
        public int IndexHotWord(int userId, string keyWord, int searchCount)
        {
            return Index("hotword", new MelvoZa.Data.MongoDataProviders.HotWords { keyWord = keyWord, userId = userId, searchCount = searchCount }, h => h.userId + "_" + h.keyWord);
        }

        public int DeleteHotWord(int userId, string keyWord)
        {
            return ESClientProvider.GetESSearchClient().Delete("hotword", userId + "_" + keyWord) ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// The clauses of a query (query_string text): each term or field:term (a phrase in quotes), MUST after AND
        /// or a +, MUST_NOT after NOT or a -, else SHOULD; a term without a field searches the name of searchType's
        /// objects (foldername for "Folder", else filename). Answers how many there are.
        /// </summary>
        public int GetQueryList(string token, string searchString, string searchType, out List<MelvoZa.Dto.Search.IEDoc2SearchClause> clauses)
        {
            clauses = new List<MelvoZa.Dto.Search.IEDoc2SearchClause>();
            string occur = "SHOULD";
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(searchString ?? string.Empty, @"[+-]?(?:[^\s:""]+:)?(?:""[^""]*""|[^\s""]+)"))
            {
                string term = match.Value;
                if (term == "AND" || term == "OR" || term == "NOT")
                {
                    occur = term == "AND" ? "MUST" : term == "NOT" ? "MUST_NOT" : "SHOULD";
                    continue;
                }
                occur = term[0] == '+' ? "MUST" : term[0] == '-' ? "MUST_NOT" : occur;
                term = term.TrimStart('+', '-');
                int colon = term.StartsWith("\"") ? -1 : term.IndexOf(':');
                clauses.Add(new MelvoZa.Dto.Search.IEDoc2SearchClause
                {
                    Occur = occur,
                    Field = colon > 0 ? term.Substring(0, colon) : string.Equals(searchType, "Folder", StringComparison.OrdinalIgnoreCase) ? "foldername" : "filename",
                    Text = (colon > 0 ? term.Substring(colon + 1) : term).Trim('"')
                });
                occur = "SHOULD";
            }
            return clauses.Count;
        }

        /// <summary>
        /// A search body as JSON: the one given, or a query_string query of the text (every word required), or of the
        /// SearchString of a search condition given as XML (&lt;Search&gt;&lt;SearchCondition&gt;&lt;SearchString&gt;).
        /// </summary>
        private static JObject QueryBody(string query)
        {
            if (!string.IsNullOrWhiteSpace(query) && query.TrimStart().StartsWith("<"))
            {
                query = (string)XDocument.Parse(query).Root.Element("SearchCondition")?.Element("SearchString");
            }
            if (!string.IsNullOrWhiteSpace(query) && query.TrimStart().StartsWith("{"))
            {
                return JObject.Parse(query);
            }
            return new JObject
            {
                ["query"] = string.IsNullOrWhiteSpace(query) ? new JObject { ["match_all"] = new JObject() }
                    : new JObject { ["query_string"] = new JObject { ["query"] = query, ["default_operator"] = "AND" } }
            };
        }
    }
}
