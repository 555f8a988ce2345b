using System;
using System.Collections.Generic;
using System.Linq;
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
        /// The hits from startNum (from 0) on, at most pageSize of them (without one: as many as the query's size or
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
            JObject body = QueryBody(searchString);
            body["from"] = Math.Max(startNum, 0);
            if (pageSize > 0)
            {
                body["size"] = pageSize;
            }
            IList<JObject> hits = ESClientProvider.GetESSearchClient().SearchByJson(folders ? "folder" : "file", body.ToString(), out endNum);
            List<int> ids = hits.Select(h => (int)(folders ? h["folderid"] : h["fileid"])).ToList();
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
            var folderIds = new JArray();
            if (top != null)
            {
                string below = top.FolderPath + "\\";
                foreach (var folder in _instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted && (f.FolderId == topFolderId || f.FolderPath.StartsWith(below))))
                {
                    if ((_instance.PermModule.DocPermCalculator.CalculateFolderPerm(folder.FolderId, folder.FolderPath, folder.FolderCreateOperator, userId) & 1) != 0)
                    {
                        folderIds.Add(folder.FolderId);
                    }
                }
            }
            JObject body = QueryBody(query);
            string field = string.Equals(searchType, "Folder", StringComparison.OrdinalIgnoreCase) ? "folderid" : "parentfolderid";
            body["query"] = new JObject
            {
                ["bool"] = new JObject
                {
                    ["must"] = body["query"] ?? new JObject { ["match_all"] = new JObject() },
                    ["filter"] = new JObject { ["terms"] = new JObject { [field] = folderIds } }
                }
            };
            return body.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// A search body as JSON: the one given, or a query_string query of the text (every word required).
        /// </summary>
        private static JObject QueryBody(string query)
        {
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
