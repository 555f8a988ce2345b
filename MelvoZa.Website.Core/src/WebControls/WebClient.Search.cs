/*
 * Builds and runs document searches for the web client and shapes the results for the page.
 * GetSearchCondition turns a search text and folder scope into an Elasticsearch-style JSON request
 * body. It uses EscapeQueryText to quote user terms and GetTeamIdByFolderId to find team roots.
 * The GetMapSearch handlers read paging and query values, either from the passed dictionary or
 * from the posted form. They call SearchManagement.FileSearch, take endNum from the returned
 * settings, and may rewrite PublicRoot and PersonalRoot path prefixes into per-language labels and
 * attach metadata. Every handler reports by writing keys into the dictionary it receives.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Linq;
using MelvoZa.ICore;
using MelvoZa.MetaData;
using MelvoZa.Form.Core.Api;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.Dto;
using MelvoZa.Document;
using static MelvoZa.Document.DocView;
using Newtonsoft.Json;
using System.Security.Claims;
using MelvoZa.Package.Log;
using MelvoZa.Document.Core;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        /// <summary>
        /// Cache for PermCalcuMaxDegreeOfParallelism. A value of 0 means the value has not been
        /// worked out yet, so the getter computes it on the next read.
        /// </summary>
        private int parallelism = 0;

        /// <summary>
        /// Returns the JSON request body. The ref searchType is set to "Folder" only when the first
        /// field is foldername; otherwise the caller's value is left as it was. searchField must
        /// hold at least one entry, because both the trimming step and searchField[0] need one.
        /// </summary>
        private string GetSearchCondition(string searchArea, string[] searchField, bool isLike, string curFolderId, string searchContent, string perWhere, string docType, int pageIndex, int pageSize, string preTag, string postTag, ref string searchType)
        {
            string queryContent = "";
            foreach (var item in searchField)
            {
                // Each field becomes field:(terms) when isLike is set, or field:"terms" for an
                // exact phrase. For example, fields filename and filecontent with isLike and text
                // a+b give "filename:(a\+b) OR filecontent:(a\+b) OR ".
                queryContent += $"{item}:{(isLike ? "(" : "\"")}{EscapeQueryText(searchContent)}{(isLike ? ")" : "\"")} OR ";
            }

            // Drops the trailing " OR ", which is 4 characters. With an empty searchField the
            // string is empty, so Substring gets a length of -4 and throws.
            queryContent = queryContent.Substring(0, queryContent.Length - 4);

            int topFolderId = 0;
            // Only "ALL" widens the scope to a root folder. Any other area leaves topFolderId at
            // 0, so the current folder is used below.
            if (searchArea == "ALL")
            {
                if (!string.IsNullOrEmpty(docType) && docType == "personal")
                {
                    // The call's return value is not checked. The out id is used as given, and an
                    // id of 0 or less falls back to curFolderId below.
                    WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(GetTokenByCondition(), out int topPersonFolderId);
                    topFolderId = topPersonFolderId;
                }
                else if (!string.IsNullOrEmpty(docType) && docType == "team")
                {
                    // For team documents the scope becomes the team root that contains the current
                    // folder.
                    topFolderId = GetTeamIdByFolderId(curFolderId);
                }
                else
                {
                    topFolderId = WebsiteUtility.Instance.TopPublicFolderId;
                }
            }

            // Covers both a narrower area and a root lookup that gave 0 or less. Convert.ToInt32
            // turns a null curFolderId into 0 and throws a FormatException on text that is not
            // numeric.
            if (topFolderId <= 0)
            {
                topFolderId = Convert.ToInt32(curFolderId);
            }

            string query;
            // Only the first field decides between a folder search and a file search. Lowercasing
            // lets FolderName or FOLDERNAME match as well.
            if (searchField[0].ToLower() == "foldername")
            {
                searchType = "Folder";
                // The folder query leaves out the scope folder itself with NOT folderid, and
                // requires the scope id to match in folderpath.
                query = $"NOT folderid:{topFolderId} AND ({queryContent}) AND folderpath:({topFolderId})";
            }
            else
            {
                // File queries only filter on filepath with the scope id.
                query = $"({queryContent}) AND filepath:({topFolderId})";
            }
            // Blank or whitespace-only tags fall back to a span with the Highlighter class, so
            // highlighted fragments always carry markup.
            if (string.IsNullOrWhiteSpace(preTag))
            {
                preTag = "<span class='Highlighter'>";
            }
            if (string.IsNullOrWhiteSpace(postTag))
            {
                postTag = "</span>";
            }
            // Doubled braces give literal braces. JsonConvert.ToString quotes and escapes the
            // query and the tags, so the backslashes added by EscapeQueryText stay valid JSON.
            // "from" is (pageIndex - 1) * pageSize, so pageIndex is 1-based: page 3 with size 20
            // starts at 40. Up to 3 fragments come back from filename and filecontent.
            // no_match_size 250 returns the first 250 characters of a field that has no match.
            query = $@"{{""from"":{(pageIndex - 1) * pageSize},""size"":{pageSize},""_source"":[],""sort"":[],""query"":{{""query_string"":{{""query"":{JsonConvert.ToString(query)}, ""default_operator"":""AND""}}}},""highlight"":{{""fields"":{{""filename"":{{}},""filecontent"":{{}}}},""pre_tags"":{JsonConvert.ToString(preTag)},""post_tags"":{JsonConvert.ToString(postTag)},""number_of_fragments"":3,""no_match_size"":250}}}}";

            return query;
        }

        /// <summary>
        /// Prefixes each query_string reserved character with a backslash, so user text is matched
        /// as given rather than parsed as syntax. $0 is the whole match, so "a:b(c)" becomes
        /// "a\:b\(c\)". The characters &amp; and | are escaped one at a time. Null or empty input
        /// gives an empty string.
        /// </summary>
        private static string EscapeQueryText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Regex.Replace(text, @"[+\-=&|><!(){}\[\]^""~:\\/]", @"\$0");
        }

        /// <summary>
        /// Maps a folder id to the id of the team folder that holds it. When the folder is not
        /// found, or its path is not under the top team folder, it returns the input id unchanged.
        /// int.Parse throws on input that is not numeric.
        /// </summary>
        private static int GetTeamIdByFolderId(string curFolderId)
        {
            string teamId = curFolderId;
            MelvoZa.Document.IEDoc2Folder folder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(curFolderId), out folder);

            if (folder != null && folder.FolderId > 0)
            {
                // FolderPath is read as ids separated by backslashes, starting with the top team
                // folder. Segment [1] is the folder directly under it. For example, "5\12\40" with
                // TopTeamFolderId 5 gives 12. The test is a plain string prefix comparison.
                if (folder.FolderPath.StartsWith(WebsiteUtility.Instance.TopTeamFolderId.ToString()))
                {
                    teamId = folder.FolderPath.Split('\\')[1];
                }
            }

            // teamId is either the path segment or the original id. Convert.ToInt32 throws if that
            // text is not an integer.
            return Convert.ToInt32(teamId);
        }

        /// <summary>
        /// Divides by 1024 until the size is below 1024, counting the steps to pick the unit. For
        /// example, 1536000 goes to 1500, then to about 1.46, which rounds to "1MB". Math.Round
        /// rounds halves to even by default, so 2.5 KB shows as "2KB". The units stop at PB, so the
        /// size must stay below 1024^6 bytes. Number and unit are joined with no space.
        /// </summary>
        private string HumanReadableFilesize(double size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            return Math.Round(size) + units[i];
        }

        /// <summary>
        /// Folder-only search that reads its inputs from the result dictionary itself and writes
        /// its outputs back into it. A missing input key makes the Dictionary indexer throw. When
        /// mnId or docViewId is not an integer it returns without writing anything, so no "result"
        /// key is added.
        /// </summary>
        public void GetMapSearchFolderResultList(Dictionary<string, Object> result)
        {
            int topFolderId;
            if (!int.TryParse(result["mnId"].ToString(), out topFolderId))
            {
                return;
            }

            int docViewId;
            if (!int.TryParse(result["docViewId"].ToString(), out docViewId))
            {
                return;
            }

            string argsXml = result["argsXml"].ToString();
            if (argsXml == null)
            {
                argsXml = "";
            }
            string submittedXml = result["searchXml"].ToString();
            string startNumString = result["startNum"].ToString();

            string metaDataSearch = PageHelper.GetRequestValue("metaDataSearch");

            int startNum;
            // A missing or unparseable startNum starts from the first result.
            if (!int.TryParse(startNumString, out startNum))
            {
                startNum = 0;
            }
            // The page size comes from instance configuration; the caller cannot choose it.
            int pageSize = WebsiteUtility.InstanceConfig.SearchPageSize;

            int searchTotalCount = 0;
            int settingsTotalCount = 0;

            int error = 0;
            IDocListInfo docListInfo = null;

            // The search type is fixed to "Folder". FileSearch fills the total and docListInfo
            // through ref.
            error = WebsiteUtility.Instance.SearchManagement.FileSearch(GetTokenByCondition(), submittedXml, docViewId,
                argsXml, startNum, pageSize, ref searchTotalCount, ref docListInfo, "Folder");

            //重算结束标记，其实这个设置应该并到堆栈返回值中
            if (docListInfo != null && docListInfo.Settings != null && docListInfo.Settings.ContainsKey("endNum"))
            {
                // When the settings carry endNum, it replaces the count from FileSearch and is
                // returned as endNum. int.Parse throws if endNum is not integer text. The
                // settings' own searchTotalCount goes to result["searchTotalCount"], or 0 if it
                // does not parse.
                searchTotalCount = int.Parse(docListInfo.Settings["endNum"].ToString());
                int.TryParse(docListInfo.Settings["searchTotalCount"].ToString(), out settingsTotalCount);

                result["searchTotalCount"] = settingsTotalCount;
            }

            List<DocViewInfo> searchDocViewList;
            WebsiteUtility.Instance.DocumentManagement.GetSearchDocViewList(GetTokenByCondition(),
                256, topFolderId, out searchDocViewList);

            // Per-language display labels for the public and personal roots, keyed by the current
            // user's language. When a key is not set they are empty, and the root prefixes are
            // replaced by empty text.
            var docFuncCompany = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncCompany_" + WebsiteUtility.CurUserLanguage, string.Empty);
            var docFuncPersonal = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncPersonal_" + WebsiteUtility.CurUserLanguage, string.Empty);

            MelvoZa.Document.IEDoc2Folder topPersonFolder = null;
            // FileSearch may leave docListInfo unset, so it is checked before it is read.
            if (docListInfo != null && docListInfo.FoldersInfo != null)
            {
                for (int i = 0; i < docListInfo.FoldersInfo.Count; i++)
                {
                    // Replace swaps every occurrence of PublicRoot in the path, not only the
                    // leading one.
                    if (docListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FoldersInfo[i]["relativePath"] = docListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PublicRoot", docFuncCompany);
                    }

                    // Example with label L: "PersonalRoot\7\Docs\Sub" becomes "L\7\Docs\Sub", then
                    // "7\Docs\Sub", then "Docs\Sub", and finally "L\Docs\Sub". This drops the
                    // segment directly under the personal root. IndexOf gives -1 when there is no
                    // backslash, so +1 gives 0 and the whole string is kept.
                    if (docListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        //获得对应层级的名称
                        docListInfo.FoldersInfo[i]["relativePath"] = docListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PersonalRoot", docFuncPersonal);
                        var relativePath = docListInfo.FoldersInfo[i]["relativePath"].ToString();
                        relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                        // The test is > 0, so a backslash at index 0 counts as none. A path with
                        // one segment under the root, such as "PersonalRoot\7", leaves "7" and
                        // takes the else branch.
                        if (relativePath.IndexOf('\\') > 0)
                        {
                            relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                            docListInfo.FoldersInfo[i]["relativePath"] = docFuncPersonal + "\\" + relativePath;
                        }
                        else
                        {
                            // The entry sits directly in the personal area. Its path shows only
                            // the label, and its name is chosen below.
                            docListInfo.FoldersInfo[i]["relativePath"] = docFuncPersonal;
                            string foldeName = string.Empty;

                            //加上层级控制
                            int id;
                            int parentFolderId;

                            // A failed parse leaves 0. An id of 0 skips the lookup, so the name
                            // falls back to the label.
                            int.TryParse(docListInfo.FoldersInfo[i]["id"].ToString(), out id);
                            int.TryParse(docListInfo.FoldersInfo[i]["parentFolderId"].ToString(), out parentFolderId);
                            try
                            {
                                // Runs once for each such folder. If the call leaves
                                // topPersonFolder null, reading FolderId throws; the catch below
                                // handles it and the name falls back to the label.
                                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolder(GetTokenByCondition(), ref topPersonFolder);

                                // A folder whose parent is the top personal folder keeps the
                                // personal label as its name. Other folders show their own
                                // FolderName.
                                if (parentFolderId != topPersonFolder.FolderId && id > 0)
                                {
                                    IEDoc2Folder f;
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(id, out f);
                                    if (f != null && f.FolderId > 0)
                                    {
                                        foldeName = f.FolderName;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any lookup error is logged with its message and the loop goes on
                                // with the next entry. The log text names GetMapSearchResultList.
                                LogManager.Error("", $"GetMapSearchResultList : search folder error : {ex.Message}", null);
                            }
                            // If the lookup was skipped, failed or found no name, the personal
                            // label is used.
                            docListInfo.FoldersInfo[i]["name"] = string.IsNullOrEmpty(foldeName) ? docFuncPersonal : foldeName;
                        }
                    }

                    // Names are also rewritten for the public root. PersonalRoot is not replaced
                    // in names here.
                    if (docListInfo.FoldersInfo[i]["name"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FoldersInfo[i]["name"] = docListInfo.FoldersInfo[i]["name"].ToString().Replace("PublicRoot", docFuncCompany);
                    }
                }
            }

            // FoldersInfo is null when the search returned no docListInfo. endNum is the possibly
            // overridden count, and result is FileSearch's error code.
            result["FoldersInfo"] = docListInfo?.FoldersInfo;
            result["endNum"] = searchTotalCount;
            result["startNum"] = startNum;
            result["result"] = error;
        }

        /// <summary>
        /// Form-based search that returns both files and folders, with optional metadata. Like the
        /// folder variant, it returns without writing anything when mnId or docViewId is not an
        /// integer.
        /// </summary>
        protected void GetMapSearchResultList(Dictionary<string, Object> result)
        {
            int topFolderId;
            // Request.Form gives null for an absent field, and TryParse of null fails, so a
            // missing field also returns early.
            if (!int.TryParse(Context.Request.Form["mnId"], out topFolderId))
            {
                return;
            }

            int docViewId;
            if (!int.TryParse(Context.Request.Form["docViewId"], out docViewId))
            {
                return;
            }

            string argsXml = Context.Request.Form["argsXml"];
            if (argsXml == null)
            {
                argsXml = "";
            }
            string submittedXml = Context.Request.Form["searchXml"];
            string startNumString = Context.Request.Form["startNum"];

            string metaDataSearch = PageHelper.GetRequestValue("metaDataSearch");

            int startNum;
            if (!int.TryParse(startNumString, out startNum))
            {
                startNum = 0;
            }
            int pageSize = WebsiteUtility.InstanceConfig.SearchPageSize;

            int searchTotalCount = 0;

            int error = 0;
            IDocListInfo docListInfo = null;
            // searchType is passed to FileSearch as posted and may be null.
            string searchType = Context.Request.Form["searchType"];
            string searchScope = Context.Request.Form["searchLocation"];
            var token = GetTokenByCondition();
            // The signed-in user id feeds the permission tree query.
            int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            // Only the value "enterprise" rewrites the query through BuildQueryByPermTree, rooted
            // at the top public folder. Any other scope runs the submitted query unchanged.
            if (searchScope == "enterprise")
            {
                submittedXml = WebsiteUtility.Instance.SearchManagement.BuildQueryByPermTree(userId, WebsiteUtility.Instance.TopPublicFolderId, submittedXml, searchType);
            }

            error = WebsiteUtility.Instance.SearchManagement.FileSearch(token, submittedXml, docViewId,
                argsXml, startNum, pageSize, ref searchTotalCount, ref docListInfo, searchType);

            //重算结束标记，其实这个设置应该并到堆栈返回值中
            if (docListInfo != null && docListInfo.Settings != null && docListInfo.Settings.ContainsKey("endNum"))
            {
                // Same endNum override as above. Here the settings' searchTotalCount is not copied
                // into the result.
                searchTotalCount = int.Parse(docListInfo.Settings["endNum"].ToString());
            }

            var docFuncCompany = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncCompany_" + WebsiteUtility.CurUserLanguage, string.Empty);
            var docFuncPersonal = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncPersonal_" + WebsiteUtility.CurUserLanguage, string.Empty);

            if (docListInfo != null && docListInfo.FilesInfo != null)
            {
                for (int i = 0; i < docListInfo.FilesInfo.Count; i++)
                {
                    // ContainsKey guards the file loop, so file entries without relativePath are
                    // skipped. The folder loop below reads its keys without such a check.
                    if (docListInfo.FilesInfo[i].ContainsKey("relativePath") && docListInfo.FilesInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FilesInfo[i]["relativePath"] = docListInfo.FilesInfo[i]["relativePath"].ToString().Replace("PublicRoot", docFuncCompany);
                    }

                    // Files get the same personal-path trimming as folders, but their names are
                    // not changed.
                    if (docListInfo.FilesInfo[i].ContainsKey("relativePath") && docListInfo.FilesInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        docListInfo.FilesInfo[i]["relativePath"] = docListInfo.FilesInfo[i]["relativePath"].ToString().Replace("PersonalRoot", docFuncPersonal);
                        var relativePath = docListInfo.FilesInfo[i]["relativePath"].ToString();
                        relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                        if (relativePath.IndexOf('\\') > 0)
                        {
                            relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                            docListInfo.FilesInfo[i]["relativePath"] = docFuncPersonal + "\\" + relativePath;
                        }
                        else
                        {
                            docListInfo.FilesInfo[i]["relativePath"] = docFuncPersonal;
                        }
                    }

                    // Equal to checking metaDataSearch == "true", since null or empty never equals
                    // "true". The check is case-sensitive.
                    if (!string.IsNullOrEmpty(metaDataSearch) && metaDataSearch == "true")
                    {
                        List<Dictionary<string, object>> metaDataList = new List<Dictionary<string, object>>();

                        List<EDoc2Entitymetamap> entitymetamapList;
                        // error is reassigned for each entry. With metadata search on,
                        // result["result"] ends up as the last metadata lookup's code, not
                        // FileSearch's. Files pass "2" here; folders pass "1" below.
                        error = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, docListInfo.FilesInfo[i]["id"].ToString(), "2", 0, out entitymetamapList);

                        if (entitymetamapList != null && entitymetamapList.Count > 0)
                        {
                            foreach (var item in entitymetamapList)
                            {
                                // Fetches one record per mapping, so the number of calls grows
                                // with results times mappings.
                                MetaTypeModel metaTypeModel = FormApi.GetMetaTypeRecordData(item.metaTypeId, item.metaRecordId, "", WebsiteUtility.CurrentUserToken);

                                if (metaTypeModel != null)
                                {
                                    foreach (var attr in metaTypeModel.MetaAttrList)
                                    {
                                        // Hidden controls are left out, so the list holds only
                                        // visible attributes.
                                        if (attr.ControlModel.ControlType != "edoc2Hidden")
                                        {
                                            Dictionary<string, object> metaItem = new Dictionary<string, object>();
                                            // A full-width colon is appended to the attribute name
                                            // for display.
                                            metaItem["AttrName"] = attr.AttrName + "：";
                                            metaItem["AttrValue"] = attr.AttrValue;

                                            if (attr.ControlModel.ControlType == "edoc2Date")
                                            {
                                                var dateFormat = string.Empty;
                                                // The first dateFormat setting is used. When there
                                                // is none, dateFormat is an empty string.
                                                for (int j = 0; j < attr.ControlModel.Setting.Count; j++)
                                                {
                                                    if (attr.ControlModel.Setting[j].id == "dateFormat")
                                                    {
                                                        dateFormat = attr.ControlModel.Setting[j].value;
                                                        break;
                                                    }
                                                }
                                                metaItem["dateFormat"] = dateFormat;
                                            }
                                            else if (attr.ControlModel.ControlType == "edoc2RichText")
                                            {
                                                try
                                                {
                                                    // This strips HTML tags and &nbsp; so rich text
                                                    // shows as plain text. If Regex.Replace throws, for
                                                    // example on a null value, the raw value is kept.
                                                    metaItem["AttrValue"] = Regex.Replace(attr.AttrValue, @"<[^>]*>|&nbsp;", "");
                                                }
                                                catch (Exception)
                                                {

                                                }
                                            }

                                            // The attribute and type ids let the client identify
                                            // each value. Highlight is always false here.
                                            metaItem["AttrId"] = attr.AttrId;
                                            metaItem["TypeId"] = metaTypeModel.TypeId;

                                            metaItem["ControlType"] = attr.ControlModel.ControlType;
                                            metaItem["Highlight"] = false;

                                            metaDataList.Add(metaItem);
                                        }
                                    }
                                }
                            }
                        }
                        // The metaData key is set even when the list is empty, so with metadata
                        // search on every file entry carries it.
                        docListInfo.FilesInfo[i]["metaData"] = metaDataList;
                    }
                }
            }
            // Folders get the same path and name rewriting as in GetMapSearchFolderResultList,
            // plus metadata.
            IEDoc2Folder topPersonFolder = null;
            if (docListInfo != null && docListInfo.FoldersInfo != null)
            {
                for (int i = 0; i < docListInfo.FoldersInfo.Count; i++)
                {
                    if (docListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FoldersInfo[i]["relativePath"] = docListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PublicRoot", docFuncCompany);
                    }

                    if (docListInfo.FoldersInfo[i]["relativePath"].ToString().StartsWith("PersonalRoot"))
                    {
                        docListInfo.FoldersInfo[i]["relativePath"] = docListInfo.FoldersInfo[i]["relativePath"].ToString().Replace("PersonalRoot", docFuncPersonal);
                        var relativePath = docListInfo.FoldersInfo[i]["relativePath"].ToString();
                        relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                        if (relativePath.IndexOf('\\') > 0)
                        {
                            relativePath = relativePath.Substring(relativePath.IndexOf('\\') + 1);
                            docListInfo.FoldersInfo[i]["relativePath"] = docFuncPersonal + "\\" + relativePath;
                        }
                        else
                        {
                            docListInfo.FoldersInfo[i]["relativePath"] = docFuncPersonal;
                            string foldeName = string.Empty;
                            //加上层级控制
                            int id;
                            int parentFolderId;

                            int.TryParse(docListInfo.FoldersInfo[i]["id"].ToString(), out id);
                            int.TryParse(docListInfo.FoldersInfo[i]["parentFolderId"].ToString(), out parentFolderId);

                            try
                            {
                                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolder(GetTokenByCondition(), ref topPersonFolder);

                                if (parentFolderId != topPersonFolder.FolderId && id > 0)
                                {
                                    IEDoc2Folder f;
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(id, out f);
                                    if (f != null && f.FolderId > 0)
                                    {
                                        foldeName = f.FolderName;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.Error("", $"GetMapSearchResultList : search folder error : {ex.Message}", null);
                            }
                            docListInfo.FoldersInfo[i]["name"] = string.IsNullOrEmpty(foldeName) ? docFuncPersonal : foldeName;
                        }
                    }

                    if (docListInfo.FoldersInfo[i]["name"].ToString().StartsWith("PublicRoot"))
                    {
                        docListInfo.FoldersInfo[i]["name"] = docListInfo.FoldersInfo[i]["name"].ToString().Replace("PublicRoot", docFuncCompany);
                    }

                    if (metaDataSearch == "true")
                    {
                        List<Dictionary<string, object>> metaDataList = new List<Dictionary<string, object>>();
                        List<EDoc2Entitymetamap> entitymetamapList;
                        // Folder entries pass "1", and each call again overwrites error.
                        error = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, docListInfo.FoldersInfo[i]["id"].ToString(), "1", 0, out entitymetamapList);

                        if (entitymetamapList != null && entitymetamapList.Count > 0)
                        {
                            foreach (var item in entitymetamapList)
                            {
                                MetaTypeModel metaTypeModel = FormApi.GetMetaTypeRecordData(item.metaTypeId, item.metaRecordId, "", WebsiteUtility.CurrentUserToken);

                                if (metaTypeModel != null)
                                {
                                    foreach (var attr in metaTypeModel.MetaAttrList)
                                    {
                                        if (attr.ControlModel.ControlType != "edoc2Hidden")
                                        {
                                            Dictionary<string, object> metaItem = new Dictionary<string, object>();
                                            metaItem["AttrName"] = attr.AttrName + "：";
                                            metaItem["AttrValue"] = attr.AttrValue;
                                            if (attr.ControlModel.ControlType == "edoc2Date")
                                            {
                                                var dateFormat = string.Empty;
                                                for (int j = 0; j < attr.ControlModel.Setting.Count; j++)
                                                {
                                                    if (attr.ControlModel.Setting[j].id == "dateFormat")
                                                    {
                                                        dateFormat = attr.ControlModel.Setting[j].value;
                                                        break;
                                                    }
                                                }
                                                metaItem["dateFormat"] = dateFormat;
                                            }
                                            else if (attr.ControlModel.ControlType == "edoc2RichText")
                                            {
                                                try
                                                {
                                                    metaItem["AttrValue"] = Regex.Replace(attr.AttrValue, @"<[^>]*>|&nbsp;", "");
                                                }
                                                catch (Exception)
                                                {

                                                }
                                            }
                                            metaItem["AttrId"] = attr.AttrId;
                                            metaItem["TypeId"] = metaTypeModel.TypeId;

                                            metaItem["ControlType"] = attr.ControlModel.ControlType;
                                            metaItem["Highlight"] = false;

                                            metaDataList.Add(metaItem);
                                        }
                                    }
                                }
                            }
                        }

                        // As with files, the list is attached even when it is empty.
                        docListInfo.FoldersInfo[i]["metaData"] = metaDataList;
                    }
                }
            }


            // docViewInfoList is set to null on purpose. result may hold a metadata lookup's code,
            // as noted above.
            result["docListInfo"] = docListInfo;
            result["docViewInfoList"] = null;
            result["endNum"] = searchTotalCount;
            result["startNum"] = startNum;
            result["result"] = error;
        }

        /// <summary>
        /// A blank keyword gives a null result. size defaults to 10 when it is missing or not an
        /// integer; 0 or a negative value is passed on as given. Any exception from Distance yields
        /// an empty array, so the client sees no words instead of an error.
        /// </summary>
        protected void GetSynonymWord(Dictionary<string, Object> result)
        {
            string keyword = Context.Request.Form["keyword"];
            if (string.IsNullOrWhiteSpace(keyword))
            {
                result["result"] = null;
                return;
            }
            if (!int.TryParse(Context.Request.Form["size"], out int num))
            {
                num = 10;
            }
            try
            {
                result["result"] = vocabulary.Distance(keyword, num);
            }
            catch (Exception)
            {
                result["result"] = new string[] { };
            }
        }

        /// <summary>
        /// Uses the other FileSearch overload. It passes an empty DocListInfo in, with page size
        /// and start last. It does no path rewriting and adds no metadata, and it also returns the
        /// search doc view list.
        /// </summary>
        protected void GetMapSearchResultList2(Dictionary<string, Object> result)
        {
            int topFolderId;
            if (!int.TryParse(Context.Request.Form["mnId"], out topFolderId))
            {
                return;
            }

            int docViewId;
            if (!int.TryParse(Context.Request.Form["docViewId"], out docViewId))
            {
                return;
            }

            string argsXml = Context.Request.Form["argsXml"];
            if (argsXml == null)
            {
                argsXml = "";
            }
            string submittedXml = Context.Request.Form["searchXml"];
            string startNumString = Context.Request.Form["startNum"];

            string metaDataSearch = PageHelper.GetRequestValue("metaDataSearch");

            int startNum;
            if (!int.TryParse(startNumString, out startNum))
            {
                startNum = 0;
            }
            int pageSize = WebsiteUtility.InstanceConfig.SearchPageSize;


            // long because the overload takes it by ref. The settings override below still parses
            // with int.Parse, so only the int range is accepted.
            long endNum = 0;

            int error = 0;
            string searchType = Context.Request.Form["searchType"];
            IDocListInfo docListInfo = new DocListInfo();
            error = WebsiteUtility.Instance.SearchManagement.FileSearch(GetTokenByCondition(), submittedXml, searchType, argsXml, docViewId, ref endNum, ref docListInfo, null, pageSize, startNum);

            //重算结束标记，其实这个设置应该并到堆栈返回值中
            if (docListInfo != null && docListInfo.Settings != null && docListInfo.Settings.ContainsKey("endNum"))
            {
                endNum = int.Parse(docListInfo.Settings["endNum"].ToString());
            }

            List<DocViewInfo> searchDocViewList;
            // The list fetched here is returned as docViewInfoList.
            WebsiteUtility.Instance.DocumentManagement.GetSearchDocViewList(GetTokenByCondition(), 256, topFolderId, out searchDocViewList);


            var docFuncCompany = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncCompany_" + WebsiteUtility.CurUserLanguage, string.Empty);
            var docFuncPersonal = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("docFuncPersonal_" + WebsiteUtility.CurUserLanguage, string.Empty);


            // docListInfo goes back as FileSearch left it, so its PublicRoot and PersonalRoot
            // prefixes are not rewritten.
            result["docListInfo"] = docListInfo;
            result["docViewInfoList"] = searchDocViewList;
            result["endNum"] = endNum;
            result["startNum"] = startNum;
            result["result"] = error;
        }

        protected void GetSearchTextList(Dictionary<string, Object> result)
        {

        }

        /// <summary>
        /// Computed on the first read: ProcessorCount, replaced by the
        /// PermCalcuMaxDegreeOfParallelism environment variable when it holds an integer. With 8
        /// processors, "4" gives 4, "abc" gives 8 and an unset variable gives 8. A value of "0"
        /// returns 0 and leaves the cache empty, so the next read computes it again. Negative
        /// values are returned as they are.
        /// </summary>
        public int PermCalcuMaxDegreeOfParallelism
        {
            get
            {
                if (parallelism == 0)
                {
                    parallelism = Environment.ProcessorCount;
                    var p = Environment.GetEnvironmentVariable("PermCalcuMaxDegreeOfParallelism");
                    // int.TryParse sets parallelism to 0 on failure, which is why ProcessorCount
                    // has to be assigned again.
                    if (!string.IsNullOrEmpty(p) && !int.TryParse(p, out parallelism))
                    {
                        parallelism = Environment.ProcessorCount;
                    }
                }

                return parallelism;
            }
        }
    }
}
