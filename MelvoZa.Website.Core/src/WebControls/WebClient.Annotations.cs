using MelvoZa.Api.Document.Annotations;
using MelvoZa.Data.MongoDataProviders;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 网页客户端控件
    /// </summary>
    public partial class WebClient : RichClientControl
    {
        #region 批注

        /// <summary>
        /// 修改批注大小与位置
        /// </summary>
        private void EditAnnotationSizeAndLocation(Dictionary<string, object> result)
        {
            var sectionJson = Context.Request.Form["sectionJson"];
            result["obj"] = WebsiteUtility.Instance.AnnotationManagement.EditAnnotationSizeAndLocation(GetTokenByCondition(), sectionJson);
        }

        /// <summary>
        /// 获取批注列表
        /// </summary>
        private void GetAnnotationList(Dictionary<string, object> result)
        {
            var fileVerIdStr = Context.Request.Form["fileVerId"];
            var pageIndex = Context.Request.Form["pageIndex"];
            result["obj"] = WebsiteUtility.Instance.AnnotationManagement.GetAnnotationJson(GetTokenByCondition(), fileVerIdStr, pageIndex);
        }

        /// <summary>
        /// 删除批注
        /// </summary>
        private void DeleteAnnotation(Dictionary<string, object> result)
        {
            var sectionId = Context.Request.Form["sectionId"];
            result["obj"] = WebsiteUtility.Instance.AnnotationManagement.DeleteAnnotation(GetTokenByCondition(), sectionId);
        }

        /// <summary>
        /// 新增或更新批注
        /// </summary>
        private void AddOrUpdateAnnotation(Dictionary<string, object> response)
        {
            response["result"] = 1;
            var form = Context.Request.Form;
            var capture = form["captures"];
            var desc = form["annotationDesc"];
            var processorsStr = form["processors"];
            var metadata = form["metadatas"];
            int typeInt;
            if (!int.TryParse(form["annotationType"], out typeInt))
            {
                typeInt = 1001;
            }
            int fId;
            if (!int.TryParse(form["fileId"], out fId))
            {
                return;
            }
            int annotationId;
            if (!int.TryParse(form["annotationId"], out annotationId))
            {
                annotationId = 0;
            }
            int fVerId;
            if (!int.TryParse(form["fileVerId"], out fVerId) && annotationId == 0)
            {
                return;
            }
            var req = new AnnotationExts
            {
                Id = annotationId,
                FileId = fId,
                FileVerId = fVerId,
                Creation = DateTime.Now,
                UserId = ((OrgBasicInfo)WebsiteUtility.CurrentUser).IdentityId,
                Contents = new AnnotationContentExts
                {
                    AnnotationDesc = desc,
                    Captures = capture,
                    Processors = string.IsNullOrEmpty(processorsStr) ? new List<Processor>() : JsonConvert.DeserializeObject<List<Processor>>(processorsStr),
                    Metadatas = metadata
                },
                Type = typeInt
            };
            response["result"] = WebsiteUtility.Instance.AnnotationManagement.AddOrUpdateAnnotationExts(GetTokenByCondition(), req);
        }

        /// <summary>
        /// 获取批注列表
        /// </summary>
        private void GetAnnotations(Dictionary<string, object> response)
        {
            response["result"] = 1;
            var form = Context.Request.Form;
            int fileId;
            if (!int.TryParse(form["fileId"], out fileId))
            {
                return;
            }
            int fileVerId;
            if (!int.TryParse(form["fileVerId"], out fileVerId))
            {
                return;
            }
            int typeInt;
            if (!int.TryParse(form["annotationType"], out typeInt))
            {
                typeInt = -1;
            }
            int creatorId;
            if (!int.TryParse(form["creatorId"], out creatorId))
            {
                creatorId = -1;
            }
            var annotationDesc = form["annotationDesc"];
            int lastDays;
            if (!int.TryParse(form["lastDays"], out lastDays))
            {
                lastDays = -1;
            }
            var orderBy = form["orderBy"];
            bool descending;
            if (!bool.TryParse(form["descending"], out descending))
            {
                descending = true;
            }
            int pageIndex;
            if (!int.TryParse(form["pageIndex"], out pageIndex))
            {
                pageIndex = 1;
            }
            int pageSize;
            if (!int.TryParse(form["pageSize"], out pageSize))
            {
                pageSize = 15;
            }
            var req = new QueryRequest
            {
                FileId = fileId,
                FileVerId = fileVerId,
                AnnotationDesc = annotationDesc,
                AnnotationType = typeInt,
                CreatorId = creatorId,
                Descending = descending,
                LastDays = lastDays,
                OrderBy = orderBy,
                PageIndex = pageIndex,
                PageSize = pageSize,
            };
            response["result"] = WebsiteUtility.Instance.AnnotationManagement.GetAnnotations(GetTokenByCondition(), req, out var data, out var count);
            response["count"] = count;
            response["data"] = data;
        }

        /// <summary>
        /// 获取批注联合文件批注列表
        /// </summary>
        private void GetAnnotationsContainFileComments(Dictionary<string, object> response)
        {
            response["result"] = 1;
            var form = Context.Request.Form;
            int fileId;
            if (!int.TryParse(form["fileId"], out fileId))
            {
                return;
            }
            int fileVerId;
            if (!int.TryParse(form["fileVerId"], out fileVerId))
            {
                var r = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out var file);
                if (r != (int)ErrorCode.Success)
                {
                    response["result"] = r;
                    return;
                }
                fileVerId = file.FileCurVerId;
            }
            int typeInt;
            if (!int.TryParse(form["annotationType"], out typeInt))
            {
                typeInt = -1;
            }
            int creatorId;
            if (!int.TryParse(form["creatorId"], out creatorId))
            {
                creatorId = -1;
            }
            var annotationDesc = form["annotationDesc"];
            int lastDays;
            if (!int.TryParse(form["lastDays"], out lastDays))
            {
                lastDays = -1;
            }
            var orderBy = form["orderBy"];
            bool descending;
            if (!bool.TryParse(form["descending"], out descending))
            {
                descending = true;
            }
            int pageIndex;
            if (!int.TryParse(form["pageIndex"], out pageIndex))
            {
                pageIndex = 1;
            }
            int pageSize;
            if (!int.TryParse(form["pageSize"], out pageSize))
            {
                pageSize = 15;
            }
            var req = new QueryRequest
            {
                FileId = fileId,
                FileVerId = fileVerId,
                AnnotationDesc = annotationDesc,
                AnnotationType = typeInt,
                CreatorId = creatorId,
                Descending = descending,
                LastDays = lastDays,
                OrderBy = orderBy,
                PageIndex = pageIndex,
                PageSize = pageSize,
            };
            response["result"] = WebsiteUtility.Instance.AnnotationManagement.GetAnnotationsContainFileComment(GetTokenByCondition(), req, out var data, out var count);
            response["count"] = count;
            response["data"] = data;
        }

        /// <summary>
        /// 通过ID获取对应批注
        /// </summary>
        private void GetAnnotationById(Dictionary<string, object> response)
        {
            response["result"] = 1;
            var form = Context.Request.Form;
            int annotationId;
            if (!int.TryParse(form["annotationId"], out annotationId))
            {
                return;
            }
            response["data"] = WebsiteUtility.Instance.AnnotationManagement.GetAnnotationExtsById(annotationId);
            response["result"] = 0;
        }

        /// <summary>
        /// 新增批注备注
        /// </summary>
        /// <param name="result"></param>
        protected void AddAnnotationComment(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int fileVerId = Convert.ToInt32(Context.Request.Form["fileVerId"]);
            int annotationId = Convert.ToInt32(Context.Request.Form["annotationId"]);
            string content = (string)Context.Request.Form["content"];
            content = WebsiteUtility.FilterXss(content);
            bool anonymous = Convert.ToBoolean(Context.Request.Form["anonymous"]);
            string replyToCommentIdStr = (string)Context.Request.Form["replyToCommentId"];
            int replyToCommentId;
            try
            {
                replyToCommentId = Convert.ToInt32(replyToCommentIdStr);

            }
            catch
            {
                replyToCommentId = 0;
            }

            int result1 = WebsiteUtility.Instance.DocumentManagement.AddAnnotationComment(GetTokenByCondition(), annotationId, content, anonymous, replyToCommentId, out int commentId, out int parentCommentId);
            result["result"] = result1;
            result["commentId"] = commentId;
            result["parentCommentId"] = parentCommentId;
            result["annotationId"] = annotationId;
        }

        /// <summary>
        /// 获取批注备注列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetAnnotationCommentListByAnnotationId(Dictionary<string, object> result)
        {
            int annotationId = Convert.ToInt32(Context.Request.Form["annotationId"]);
            List<IEDoc2FileComment> commentList = null;
            int result1 = WebsiteUtility.Instance.DocumentManagement.GetAnnotationCommentListByAnnotationId(GetTokenByCondition(), annotationId, out commentList);
            result["result"] = result1;
            result["commentList"] = commentList;
        }

        protected void GetAnnotationCommentFirstByAnnotationId(Dictionary<string, object> result)
        {
            int annotationId = Convert.ToInt32(Context.Request.Form["annotationId"]);
            IEDoc2FileComment comment = null;

            int result1 = WebsiteUtility.Instance.DocumentManagement.GetAnnotationCommentFirstByAnnotationId(GetTokenByCondition(), annotationId, out comment);
            result["result"] = result1;
            if (comment != null)
            {
                result["comment"] = comment;
            }
        }

        protected void GetFileCommentContainsAnnotation(Dictionary<string, object> result)
        {
            IFormCollection form = this.Context.Request.Form;
            int fileId = Convert.ToInt32(form["fId"]);
            int pageNum = Convert.ToInt32(form["pageNum"]);
            int pageSize = Convert.ToInt32(form["pageSize"]);
            int entryType = Convert.ToInt32(form["entryType"]);//2:文档，1：文件夹
            int result1 = 0;
            int totalPageNum = 0;
            string token = GetTokenByCondition();
            int curPerm = 0;

            if (entryType == 2)
            {
                List<IEDoc2FileComment> fileCommentList = null;
                int fileVerId = Convert.ToInt32(form["curVerId"]);
                if (fileVerId != 0)
                {
                    result1 = WebsiteUtility.Instance.DocumentManagement.GetFileCommentListContainsAnnotation(token, fileId, fileVerId, pageNum, pageSize, out fileCommentList, out totalPageNum);
                    IEDoc2File file_ = null;
                    WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file_);
                    // 判断权限
                    if (file_ != null)
                    {
                        result1 = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out curPerm, ""); ; ;
                    }
                }
                else
                {
                    IEDoc2File file = null;
                    result1 = WebsiteUtility.Instance.DocumentManagement.GetFileCommentListContainsAnnotationByFileId(token, fileId, pageNum, pageSize, out fileCommentList, out totalPageNum, out file);
                    // 判断权限
                    if (file != null)
                    {
                        result1 = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out curPerm, ""); ;
                    }
                }
                result["perm"] = curPerm;
                result["comments"] = fileCommentList;
            }
            else if (entryType == 1)
            {
                List<IEDoc2FolderComment> comment = null;
                result1 = WebsiteUtility.Instance.DocumentManagement.GetFolderCommentListByFolderId(token, fileId, pageNum, pageSize, ref comment, ref totalPageNum);
                IEDoc2Folder folder = null;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, fileId, out folder);
                // 判断权限
                if (folder != null)
                {
                    result1 = WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, fileId, out curPerm);
                }

                result["perm"] = curPerm;
                result["comments"] = comment;
            }
            result["totalPageNum"] = totalPageNum;
            result["result"] = result1;
            result["entryType"] = entryType;
        }

        /// <summary>
        /// 删除批注备注
        /// </summary>
        /// <param name="result"></param>
        protected void DelAnnotationComment(Dictionary<string, object> result)
        {
            int commentId = Convert.ToInt32(Context.Request.Form["commentId"]);

            int annotationId;
            int result1 = WebsiteUtility.Instance.DocumentManagement.DeleteAnnotationComment(GetTokenByCondition(), commentId, out annotationId);
            result["commentId"] = commentId;
            result["annotationId"] = annotationId;

            result["result"] = result1;
        }

        /// <summary>
        /// 编辑批注备注
        /// </summary>
        /// <param name="result"></param>
        protected void EditAnnotationFirstComment(Dictionary<string, object> result)
        {
            int annotationId = Convert.ToInt32(Context.Request.Form["annotationId"]);
            string content = (string)Context.Request.Form["content"];
            content = WebsiteUtility.FilterXss(content);

            int commentId;
            var result1 = WebsiteUtility.Instance.DocumentManagement.EditAnnotationFirstComment(GetTokenByCondition(), annotationId, content, out commentId);
            result["commentId"] = commentId;
            result["result"] = result1;
        }

        private void GetFileCommentsReplies(Dictionary<string, object> response)
        {
            response["result"] = 1;
            int commentId;
            if (!int.TryParse((string)Context.Request.Form["commentId"], out commentId))
            {
                return;
            }

            List<IEDoc2FileComment> comments = null;
            int result = WebsiteUtility.Instance.DocumentManagement.GetCommentReplies(GetTokenByCondition(), commentId, out comments);
            response["result"] = result;
            response["data"] = comments;
        }
        #endregion

        public void DelHotWordsList(Dictionary<string, object> result)
        {
            try
            {
                WebsiteUtility.Instance.MetaDataManagement.DelSearchData(((OrgBasicInfo)WebsiteUtility.CurrentUser).IdentityId.ToString());
                result["result"] = 0;
            }
            catch (Exception e)
            {
                LogManager.Error("", "===========DelHotWordsList>>ex:" + e.ToString());
            }
        }

        private void GetHotWordsList2(Dictionary<string, object> result)
        {
            int totalCount = 8;
            string hotwordList = string.Empty;
            string kw = (string)Context.Request.Form["keyword"];
            string type = (string)Context.Request.Form["type"];
            string curFolderId = (string)Context.Request.Form["curFolderId"];
            kw = string.IsNullOrEmpty(kw) ? "" : kw.Trim();
            try
            {
                #region 获取联想词
                try
                {
                    if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(kw) && kw != "." && kw != ",")
                    {
                        string indexType = string.Empty;
                        switch (type.Trim().ToLower())
                        {
                            case "0":
                                indexType = "filename";
                                break;
                            case "2":
                                indexType = "filename";
                                break;
                            case "3"://标签(目前)
                                indexType = "filetag";
                                break;
                            case "4"://目录名称
                                indexType = "foldername";
                                break;
                        }
                        string hideSearchSuggest = Environment.GetEnvironmentVariable("HIDESEARCHSUGGEST");
                        if (!string.IsNullOrEmpty(indexType) && string.IsNullOrEmpty(hideSearchSuggest))
                        {
                            List<Dictionary<string, string>> hwList = null;
                            if (!string.IsNullOrEmpty(hotwordList))//如果热词不为空则合并并重新计算suggest的个数
                            {
                                hwList = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(hotwordList);
                            }
                            List<string> suggestWords = WebsiteUtility.Instance.SearchManagement.GetSuggestSearch(GetTokenByCondition(), indexType, kw, int.Parse(curFolderId));
                            if (hwList != null && hwList.Count > 0 && suggestWords != null && suggestWords.Count > 0)
                            {
                                int psCount = hwList.Count;
                                int ssCount = suggestWords.Count;
                                if (psCount <= 3)
                                {
                                    int allowSize = totalCount - psCount;
                                    if (ssCount > allowSize)
                                    {
                                        suggestWords = suggestWords.GetRange(0, allowSize);
                                    }
                                }
                                else
                                {
                                    psCount = 3;
                                    hotwordList = JsonConvert.SerializeObject(hwList.GetRange(hwList.Count - psCount, psCount));
                                    int allowSize = totalCount - psCount;
                                    if (ssCount > allowSize)
                                    {
                                        suggestWords = suggestWords.GetRange(0, allowSize);
                                    }
                                }
                            }
                            result["suggest"] = string.Join("|", suggestWords);
                        }
                        else
                        {
                            result["suggest"] = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogManager.Error("", "===========GetSuggest>>ex:" + e.ToString());
                }
                #endregion

                result["hwList"] = hotwordList;
                result["totalCount"] = totalCount;
                result["result"] = 0;
            }
            catch (Exception e)
            {
                LogManager.Error("", "===========GetHotWordsList>>ex:" + e.ToString());
            }
        }

        
        private void GetHotWordsList(Dictionary<string, object> result)
        {
            int totalCount = 8;
            string hotwordList = string.Empty;
            string kw = (string)Context.Request.Form["keyword"];
            string type = (string)Context.Request.Form["type"];
            string curFolderId = (string)Context.Request.Form["curFolderId"];
            string searchLocation = (string)Context.Request.Form["searchLocation"];
            kw = string.IsNullOrEmpty(kw) ? "" : kw.Trim().ToLower();
            string kwTerm = EscapeQueryStringValue(kw);
            string folderTerm = EscapeQueryStringValue(curFolderId);
            try
            {
                #region 获取热词
                string reqString = JsonConvert.SerializeObject(new
                {
                    query = new
                    {
                        query_string = new
                        {
                            query = "keyword:*" + kwTerm + "* AND userid:" + ((OrgBasicInfo)WebsiteUtility.CurrentUser).IdentityId.ToString(),
                            default_operator = "AND"
                        }
                    },
                    size = totalCount,
                    sort = new object[] { new { userId = new { order = "desc" } }, new { searchCount = new { order = "desc" } } }
                });
                WebsiteUtility.Instance.SearchManagement.GetSearchData<HotWords>("hotword", reqString, out var hotWordsList, out var totalHits);
                if (hotWordsList != null)
                {
                    List<Dictionary<string, string>> hwList = new List<Dictionary<string, string>>();
                    foreach (var item in hotWordsList)
                    {
                        Dictionary<string, string> hw = new Dictionary<string, string>();
                        hw["text"] = item.keyWord;
                        hwList.Add(hw);
                    }

                    hotwordList = JsonConvert.SerializeObject(hwList);
                }
                #endregion

                #region 获取联想词
                try
                {
                    if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(kw) && kw != "*" && kw != "." && kw != ",")
                    {
                        string indexType = string.Empty;
                        string queryPath = string.Empty;
                        string filedNodeType = string.Empty;
                        string filterOnline = " AND filepath:(" + folderTerm + ")";
                        type = type.Trim().ToLower();
                        switch (type)
                        {
                            case "0":
                                indexType = "filename_suggest";
                                filedNodeType = "filename_suggest";
                                queryPath = "file";
                                break;
                            case "2":
                                indexType = "filename_suggest";
                                filedNodeType = "filename_suggest";
                                queryPath = "file";
                                break;
                            case "3"://标签(目前)
                                indexType = "filetag";
                                filedNodeType = "filetag";
                                queryPath = "file";
                                break;
                            case "4"://目录名称
                                indexType = "suggest";
                                filedNodeType = "foldername";
                                queryPath = "folder";
                                filterOnline = " AND folderpath:(" + folderTerm + ") AND -folderid:(" + folderTerm + ")";
                                break;
                        }
                        string hideSearchSuggest = Environment.GetEnvironmentVariable("HIDESEARCHSUGGEST");
                        if (!string.IsNullOrEmpty(indexType) && string.IsNullOrEmpty(hideSearchSuggest))
                        {
                            reqString = JsonConvert.SerializeObject(new
                            {
                                _source = filedNodeType,
                                query = new
                                {
                                    query_string = new
                                    {
                                        query = $@"{indexType}:*{kwTerm}*{filterOnline}",
                                        default_operator = "AND"
                                    }
                                },
                                size = totalCount + 8
                            });
                            // What the user may read: in the company's folders, or else below the current folder, where the query looks.
                            string token = GetTokenByCondition();
                            int curUserId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
                            reqString = WebsiteUtility.Instance.SearchManagement.BuildQueryByPermTree(curUserId, searchLocation == "enterprise" ? WebsiteUtility.Instance.TopPublicFolderId : int.Parse(curFolderId), reqString, queryPath == "folder" ? "Folder" : "File");
                            List<string> wordsList = null;
                            IList<DocSuggest> docSuggestResult = new List<DocSuggest>();
                            switch (type)
                            {
                                case "0":
                                case "1":
                                case "2":
                                case "3":
                                    WebsiteUtility.Instance.SearchManagement.GetSearchData<DocSuggest>(queryPath, reqString, out docSuggestResult, out totalHits);
                                    if (type == "3")
                                    {
                                        wordsList = docSuggestResult.Select(x => x.fileTag.Split(",").FirstOrDefault(t => t.Contains(kw))).ToList();
                                    }
                                    else
                                    {
                                        wordsList = docSuggestResult.Select(x => x.filename_suggest).ToList();
                                    }
                                    break;
                                case "4":
                                    WebsiteUtility.Instance.SearchManagement.GetSearchData<DocSuggest>(queryPath, reqString, out docSuggestResult, out totalHits);
                                    wordsList = docSuggestResult.Select(x => x.folderName).ToList();
                                    break;
                            }
                            if (wordsList != null && wordsList.Count > 0)
                            {
                                wordsList = wordsList.Distinct().ToList();
                            }
                            if (hotWordsList != null && hotWordsList.Count > 0 && wordsList != null && wordsList.Count > 0)//如果热词不为空则合并并重新计算suggest的个数
                            {
                                int psCount = hotWordsList.Count;
                                int ssCount = wordsList.Count;
                                if (psCount <= 3)
                                {
                                    int allowSize = totalCount - psCount;
                                    if (ssCount > allowSize)
                                    {
                                        wordsList = wordsList.GetRange(0, allowSize);
                                    }

                                    hotwordList = JsonConvert.SerializeObject(hotWordsList.Select(x => new { text = x.keyWord }));
                                }
                                else
                                {
                                    psCount = 3;
                                    hotwordList = JsonConvert.SerializeObject(hotWordsList.ToList().GetRange(0, psCount).Select(x => new { text = x.keyWord }));
                                    int allowSize = totalCount - psCount;
                                    if (ssCount > allowSize)
                                    {
                                        wordsList = wordsList.GetRange(0, allowSize);
                                    }
                                }
                            }
                            if (wordsList.Count() > 8) wordsList = wordsList.GetRange(0, 8);
                            result["suggest"] = string.Join("|", wordsList);
                        }
                        else
                        {
                            result["suggest"] = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogManager.Error("", "===========GetSuggest>>ex:" + e.ToString());
                }
                #endregion

                result["hwList"] = hotwordList;
                result["totalCount"] = totalCount;
                result["result"] = 0;
            }
            catch (Exception e)
            {
                LogManager.Error("", "===========GetHotWordsList>>ex:" + e.ToString());
            }
        }

        private static string EscapeQueryStringValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }
            var sb = new StringBuilder(value.Length * 2);
            foreach (var c in value)
            {
                if ("+-=&|><!(){}[]^\"~*?:\\/".IndexOf(c) >= 0 || char.IsWhiteSpace(c))
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
