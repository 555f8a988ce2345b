using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;
using MelvoZa.Website.Utils;
using MelvoZa.Dto.Org;
using MelvoZa.Document;
using MelvoZa.Api;
using MelvoZa.Website.Core.Utils;
using Newtonsoft.Json;
using MelvoZa.Website.Core.Model;


namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 文档的操作者统计记录类
    /// </summary>
    public class FileOperationManager : RichClientControl
    {
        public void GetAllRptFileOperationCount(Dictionary<string, object> result)
        {
            // Paging, sort, search and folder values are read from the posted form by name; the
            // result dictionary is the output and receives "result", "fileOptCountList" and
            // "totalCount" at the end.
            int pageNum = Convert.ToInt32(this.Context.Request.Form["pageNum"].ToString() ?? result["pageNum"]);
            int pageSize = Convert.ToInt32(this.Context.Request.Form["pageSize"].ToString() ?? result["pageSize"]);
            string sortField = (this.Context.Request.Form["sortField"].ToString()) ?? result["sortField"] as string;
            bool sortDesc = Convert.ToBoolean(this.Context.Request.Form["sortDesc"].ToString() ?? result["sortDesc"]);
            string searchString = (this.Context.Request.Form["searchString"].ToString()) ?? result["searchString"] as string;
            string folderId = (this.Context.Request.Form["folderId"].ToString()) ?? result["folderId"] as string;

            string startDate = (this.Context.Request.Form["startDate"].ToString()) ?? result["startDate"] as string;
            string endDate = (this.Context.Request.Form["endDate"].ToString()) ?? result["endDate"] as string;
            // With no dates given, the window runs from a fixed early start up to the current
            // moment; a supplied string replaces either bound through Convert.ToDateTime, which
            // throws FormatException on text it cannot parse.
            DateTime startTime = new DateTime(1753, 1, 1);
            DateTime endTime = DateTime.Now;
            if (!string.IsNullOrEmpty(startDate))
            {
                startTime = Convert.ToDateTime(startDate);
            }
            if (!string.IsNullOrEmpty(endDate))
            {
                endTime = Convert.ToDateTime(endDate);
            }

            int totalCount = 0;
            List<IEDoc2FileOptCount> fileOptCountList = null;
            int result1 = 0;

            // An empty folder id becomes 0 and is passed to the service as the folder filter; a
            // non-numeric id makes Convert.ToInt32 throw before the service is called.
            int forrefId;
            if (string.IsNullOrEmpty(folderId))
            {
                forrefId = 0;
            }
            else
            {
                forrefId = Convert.ToInt32(folderId);
            }
            // The service fills totalCount (matching rows over all pages) and the rows of the
            // requested page through ref parameters; its return code goes unchanged to
            // result["result"].
            result1 = WebsiteUtility.Instance.DocumentManagement.GetAllRptFileOperationCount(WebsiteUtility.CurrentUserToken, sortField, sortDesc,
                pageNum, pageSize, searchString, forrefId, startTime, endTime, ref totalCount, ref fileOptCountList);

            // Rows whose version count is zero are shown as having one version, so the VerCount
            // column handed to the client is never 0.
            for (int i = 0; i < fileOptCountList.Count; i++)
            {
                if (fileOptCountList[i].VerCount == 0)
                {
                    fileOptCountList[i].VerCount = 1;
                }
            }

            List<Dictionary<string, object>> fileOptCountRptList = new List<Dictionary<string, object>>();
            // Each row becomes a dictionary of strings so the client receives uniform text values;
            // one GetFileById call is made per row to find the folder the file lives in.
            foreach (IEDoc2FileOptCount fileOptCount in fileOptCountList)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                string fileName = fileOptCount.FileName;
                dic["FileId"] = fileOptCount.FileId;
                IEDoc2File fileone = null;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(fileOptCount.FileId, out fileone);
                // When the file is found, its name is prefixed with the display folder path: a
                // file "plan.docx" whose folder path resolves to "Public\Team" becomes
                // "Public\Team\plan.docx"; when the lookup yields null only the bare file name
                // from the counter row is used.
                dic["FileName"] = fileone == null ? fileName : CommonHelper.ReplacetopFolderName(WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(fileone.FilePath)) + "\\" + fileName;

                dic["LoginName"] = fileOptCount.LoginName.ToString();
                dic["OutputCount"] = fileOptCount.OutputCount.ToString();
                dic["PreviewCount"] = fileOptCount.PreviewCount.ToString();
                dic["ShareCount"] = fileOptCount.ShareCount.ToString();
                dic["TagCount"] = fileOptCount.TagCount.ToString();
                dic["TotalSize"] = fileOptCount.TotalSize.ToString();
                dic["UpdateCount"] = fileOptCount.UpdateCount.ToString();
                dic["VerCount"] = fileOptCount.VerCount.ToString();
                dic["DownloadCount"] = fileOptCount.DownloadCount.ToString();
                dic["CurSize"] = fileOptCount.CurSize.ToString();
                dic["CreateOperator"] = fileOptCount.CreateOperator.ToString();
                dic["CommentCount"] = fileOptCount.CommentCount.ToString();
                dic["CollectCount"] = fileOptCount.CollectCount.ToString();
                fileOptCountRptList.Add(dic);
            }

            // The three keys are written together regardless of the service's return code, so a
            // failed call still returns an empty or partial list alongside its code.
            result["result"] = result1;
            result["fileOptCountList"] = fileOptCountRptList;
            result["totalCount"] = totalCount;
        }


        /// <summary>
        /// 格式化搜索条件
        /// </summary>
        private string GetSearchStr(string relation, string searchTerm, string searchValue)
        {
            // Builds one query clause whose syntax depends on the configured SearchType. For
            // relation "+", term "FilePath" and value "12": type 0 gives " +FilePath:(12)", type 2
            // lowercases the term to " +filepath:(12)", and type 1 gives " and FilePath=%\\12\\%".
            // Any other SearchType returns an empty string.
            string searchStr = "";
            if (WebsiteUtility.InstanceConfig.SearchType == 0)
            {
                searchStr = " " + relation + searchTerm + ":(" + searchValue + ")";
            }
            else if (WebsiteUtility.InstanceConfig.SearchType == 2)
            {
                searchStr = " " + relation + searchTerm.ToLower() + ":(" + searchValue + ")";
            }
            else if (WebsiteUtility.InstanceConfig.SearchType == 1)
            {
                // In mode 1 the relation symbol becomes a keyword: "+" means and, "-" means not,
                // and anything else, an empty relation included, means or.
                if (relation == "+")
                {
                    relation = " and ";
                }
                else if (relation == "-")
                {
                    relation = " not ";
                }
                else
                {
                    relation = " or ";
                }
                // Only the FilePath and FolderPath terms are wrapped as %\\value\\% for a pattern
                // match; every other term compares against the bare value.
                if (searchTerm == "FilePath" || searchTerm == "FolderPath")
                {
                    searchValue = "%\\\\" + searchValue + "\\\\%";
                }

                searchStr = relation + searchTerm + "=" + searchValue;
            }
            return searchStr;
        }

        private string GetAllSearchStr(string str1, string str2, string str3, string str4)
        {
            // Wraps the query in the search XML envelope; only the first argument sits inside a
            // CDATA section, the other three are inserted as element text, so callers must pass
            // text that is already valid inside an XML element.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Search><SearchCondition><SearchString><![CDATA[" + str1 + "]]></SearchString><SearchType>" + str2 + "</SearchType><SearchHistory>" + str3 + "</SearchHistory><SearchSort>" + str4 + "</SearchSort></SearchCondition></Search>";
        }



        public void GetFileOperationCount(Dictionary<string, object> result)
        {

            #region 获取参数
            // Every parameter is read as a string and parsed with TryParse below, so missing or
            // malformed input falls back to a default instead of throwing.
            string searchString = PageHelper.GetRequestValue("fileName");
            string folderId = PageHelper.GetRequestValue("folderId");
            string startTimeStr = PageHelper.GetRequestValue("startTime");
            string endTimeStr = PageHelper.GetRequestValue("endTime");
            string sortField = PageHelper.GetRequestValue("sortField");
            string sortDescStr = PageHelper.GetRequestValue("sortDesc");
            string pageNumStr = PageHelper.GetRequestValue("pageNum");
            string pageSizeStr = PageHelper.GetRequestValue("pageSize");

            DateTime? startTime;
            DateTime startTimeDate;
            // An unparsable start means no lower bound (DateTime.MinValue); an unparsable end
            // becomes the date part of DateTime.MaxValue, midnight of the last day DateTime can
            // hold.
            if (!DateTime.TryParse(startTimeStr, out startTimeDate))
            {
                startTime = DateTime.MinValue.Date;
            }
            else
            {
                startTime = startTimeDate;
            }

            DateTime? endTime;
            DateTime endTimeDate;
            if (!DateTime.TryParse(endTimeStr, out endTimeDate))
            {
                endTime = DateTime.MaxValue.Date;
            }
            else
            {
                endTime = endTimeDate;
            }

            // Sorting defaults to descending on "file_id", so with no sort input the client sees
            // the highest file ids first.
            bool sortDesc;
            if (!bool.TryParse(sortDescStr, out sortDesc))
            {
                sortDesc = true;
            }
            if (string.IsNullOrEmpty(sortField))
            {
                sortField = "file_id";
            }

            // Paging defaults to page 1 of 10 rows; a value such as "abc" falls back the same way
            // as a missing one.
            int pageSize;
            if (!int.TryParse(pageSizeStr, out pageSize))
            {
                pageSize = 10;
            }

            int pageNum;
            if (!int.TryParse(pageNumStr, out pageNum))
            {
                pageNum = 1;
            }

            // A missing or non-numeric folder id becomes 0, the same value the report method above
            // uses for an empty folder.
            int folderIderf;
            if (!int.TryParse(folderId, out folderIderf))
            {
                folderIderf = 0;
            }
            #endregion


            int resultip;
            int totalCount;
            List<IEDoc2FileOptCount> eDoc2FileOptCountlist;
            // The casts of the nullable DateTimes cannot fail because both values are assigned on
            // every path above; the service returns the total and the page rows through out
            // parameters.
            resultip = WebsiteUtility.Instance.DocumentManagement.GetFileOperationCount(WebsiteUtility.CurrentUserToken, sortField, sortDesc, pageNum, pageSize, searchString, folderIderf, (DateTime)startTime, (DateTime)endTime, out totalCount, out eDoc2FileOptCountlist);
            // Only a return code of 0 writes into result; on any other code this method adds no
            // keys, so callers must treat a missing "result" key as failure.
            if (resultip == 0)
            {

                result["result"] = resultip;
                result["totalCount"] = totalCount;
                result["pageSize"] = pageSize;
                result["pageNum"] = pageNum;
                // pageSize and pageNum are echoed after defaults were applied, so the client
                // learns which paging was actually used; rows go out as FileOptCountModel objects
                // rather than string dictionaries.
                result["data"] = PareToFileOptCountModel(eDoc2FileOptCountlist);
            }
        }


        /// <summary>
        /// Copies each counter row into a FileOptCountModel field by field and adds the file's
        /// creation time, fetched with one GetFileById call per row; when the lookup yields null,
        /// FileCreateTime keeps the model's default value. Row order and count are preserved.
        /// </summary>
        private List<FileOptCountModel> PareToFileOptCountModel(List<IEDoc2FileOptCount> fileOptCountList)
        {

            List<FileOptCountModel> filelist = new List<FileOptCountModel>();
            FileOptCountModel fc=null;
            foreach (IEDoc2FileOptCount f in fileOptCountList)
            {
                fc = new FileOptCountModel();
                fc.FileId = f.FileId;
                fc.UpdateCount = f.UpdateCount;
                fc.PreviewCount = f.PreviewCount;
                fc.DownloadCount = f.DownloadCount;
                fc.CurSize = f.CurSize;
                fc.TotalSize = f.TotalSize;
                fc.VerCount = f.VerCount;
                fc.FileName = f.FileName;
                fc.CreateOperator = f.CreateOperator;
                fc.LoginName = f.LoginName;
                fc.CollectCount = f.CollectCount;
                fc.TagCount = f.TagCount;
                fc.CommentCount = f.CommentCount;
                fc.OutputCount = f.OutputCount;
                fc.ShareCount = f.ShareCount;

                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(f.FileId, out file);
                if (file != null)
                {
                    fc.FileCreateTime = file.FileCreateTime;
                }
                filelist.Add(fc);
            }
            return filelist;
        }


        /// <summary>
        /// 关键字搜索得到的列表
        /// </summary>
        public void GetAllFileList2(Dictionary<string, object> result)
        {

            // listId and totalCount are filled by the listing service through ref parameters; if
            // an exception occurs first, totalCount is never written to result because the catch
            // block only sets "result" and "message".
            List<int> listId = new List<int>();
            int totalCount = 0;
            try
            {
                int pageNum = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "pageNum", "1"));
                int pageSize = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "pageSize", int.MaxValue.ToString()));
                string sortField = RequestExtend.Get(this.Context.Request, "sortField", "file_modifyTime");
                // Client column names are mapped to service sort columns, e.g. "fileCreator"
                // becomes "file_createOperator"; any name not listed, including the default
                // "file_modifyTime", passes through unchanged.
                switch (sortField)
                {
                    case "fileName":
                        sortField = "file_name";
                        break;
                    case "fileVerCode":
                        sortField = "file_curCode";
                        break;
                    case "fileCurSize":
                        sortField = "file_curSize";
                        break;
                    case "departmentName":
                        sortField = "departmentName";
                        break;
                    case "extName":
                        sortField = "file_lastVerExtName";
                        break;
                    case "fileCurVerNumStr":
                        sortField = "file_curVerNumStr";
                        break;
                    case "fileCreateTime":
                        sortField = "file_createTime";
                        break;
                    case "fileCreator":
                        sortField = "file_createOperator";
                        break;
                    case "fileModifyOperator":
                        sortField = "file_modifyOperator";
                        break;
                    case "fileModifyTime":
                        sortField = "file_modifyTime";
                        break;
                    case "fileRemark":
                        sortField = "file_remark";
                        break;
                }
                bool sortDesc = Convert.ToBoolean(RequestExtend.Get(this.Context.Request, "sortDesc", "true"));

                //高级搜索
                IDocListInfo docListInfo;
                int folderId;

                // The top public folder id is only a starting value: it is overwritten below
                // whenever the folderId read from the request is non-empty, and that read uses
                // "-1" as its default.
                WebsiteUtility.Instance.DocumentManagement.GetTopPublicFolderId(WebsiteUtility.CurrentUserToken, out folderId);
                Dictionary<string, string> searchFilter = new Dictionary<string, string>();
                // All advanced-search inputs are gathered as strings in searchFilter; the typed
                // values passed to the service are parsed from these entries below.
                searchFilter["hid_ParentFolderId"] = RequestExtend.Get(Context.Request, "folderId", "-1");
                var folderIdStr = RequestExtend.Get(Context.Request, "folderId", "-1");
                searchFilter["FileName"] = RequestExtend.Get(Context.Request, "fileName", "");
                searchFilter["FileVerCode"] = RequestExtend.Get(Context.Request, "fileVerCode", "");
                searchFilter["FileCreateOperator"] = RequestExtend.Get(Context.Request, "fileCreator", "");
                searchFilter["FileModifyOperator"] = RequestExtend.Get(Context.Request, "fileModifyOperator", "");
                searchFilter["FileSecurityLevel"] = RequestExtend.Get(Context.Request, "fileSecurityLevel", "");
                searchFilter["FileCurVerNumStr"] = RequestExtend.Get(Context.Request, "fileCurVerNumStr", "");
                searchFilter["FileExtName"] = RequestExtend.Get(Context.Request, "fileExtName", "");
                searchFilter["FileRemark"] = RequestExtend.Get(Context.Request, "fileRemark", "");
                searchFilter["FileContent"] = RequestExtend.Get(Context.Request, "fileContent", "");
                searchFilter["FileCreateTime_begin"] = RequestExtend.Get(Context.Request, "fileCreateTimeStart", "");
                searchFilter["FileCreateTime_end"] = RequestExtend.Get(Context.Request, "fileCreateTimeEnd", "");
                searchFilter["FileModifyTime_begin"] = RequestExtend.Get(Context.Request, "fileModifyTimeStart", "");
                searchFilter["FileModifyTime_end"] = RequestExtend.Get(Context.Request, "fileModifyTimeEnd", "");
                searchFilter["FileMateData"] = RequestExtend.Get(Context.Request, "fileMetaData", "");

                // Convert.ToInt32 throws on a non-numeric folder id; the outer catch then reports
                // result 1 with the exception message.
                if (!string.IsNullOrEmpty(folderIdStr))
                {
                    folderId = Convert.ToInt32(folderIdStr);
                }

                DateTime dtmStart;
                DateTime dtmEnd;
                DateTime dtmModifyee;
                DateTime dtmModifyef;
                // Every missing or unparsable date bound, end bounds included, becomes
                // DateTime.MinValue.Date, so the service receives MinValue for any bound the user
                // left empty.
                if (!DateTime.TryParse(searchFilter["FileCreateTime_begin"], out dtmStart))
                {
                    dtmStart = System.DateTime.MinValue.Date;
                }

                if (!DateTime.TryParse(searchFilter["FileCreateTime_end"], out dtmEnd))
                {
                    dtmEnd = System.DateTime.MinValue.Date;
                }
                // dtmModifyef holds the modify-time start and dtmModifyee the end; they are passed
                // to the service in that order.
                if (!DateTime.TryParse(searchFilter["FileModifyTime_begin"], out dtmModifyef))
                {
                    dtmModifyef = System.DateTime.MinValue.Date;
                }

                if (!DateTime.TryParse(searchFilter["FileModifyTime_end"], out dtmModifyee))
                {
                    dtmModifyee = System.DateTime.MinValue.Date;
                }

                int creator;
                int modifyor;
                int securityLv;
                // Creator, modifier and security level must be numeric ids; anything else becomes
                // 0 before it reaches the service.
                if (!int.TryParse(searchFilter["FileCreateOperator"], out creator))
                {
                    creator = 0;
                }

                if (!int.TryParse(searchFilter["FileModifyOperator"], out modifyor))
                {
                    modifyor = 0;
                }

                if (!int.TryParse(searchFilter["FileSecurityLevel"], out securityLv))
                {
                    securityLv = 0;
                }

                // The listing call returns only the matching file ids for the requested page plus
                // the overall total; file details are fetched separately below.
                int resultip = WebsiteUtility.Instance.DocumentManagement.GetAllFileList(WebsiteUtility.CurrentUserToken, pageNum, pageSize, sortField, sortDesc,
                    folderId, searchFilter["FileName"], searchFilter["FileVerCode"], creator, (DateTime)dtmStart,
                    (DateTime)dtmEnd, modifyor, (DateTime)dtmModifyef, (DateTime)dtmModifyee, securityLv,
                    searchFilter["FileCurVerNumStr"], searchFilter["FileExtName"], searchFilter["FileRemark"],
                    ref listId, ref totalCount);

                if (resultip == 0)
                {
                    List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();

                    if (listId.Count > 0)
                    {
                        // The ids are joined into a comma-separated list for the detail call, e.g.
                        // ids 5, 9 and 12 become "5,9,12"; Aggregate is only reached when the list
                        // is non-empty, since it throws on an empty sequence.
                        string strss = listId.Select(d => d.ToString()).Aggregate((a, b) => { return a + "," + b; });
                        // Details come from one call without permission filtering, page 1 capped
                        // at pageSize rows, with an empty sort name and descending order;
                        // FilesInfo is then cast to a list of dictionaries.
                        this.GetFileAndFolderByIdsNoPerm(strss, pageSize, string.Empty, true, out docListInfo);
                        foreach (Dictionary<string, object> file in (List<Dictionary<string, object>>)docListInfo.FilesInfo)
                        {
                            Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                            string strName = string.Empty;
                            if (file["name"] != null)
                            {
                                strName = file["name"].ToString();
                                // Names containing "DLPOut" after their first character are cut to
                                // the text after the last "&": "x_DLPOut&report.docx" becomes
                                // "report.docx"; with no "&" in the name, LastIndexOf returns -1
                                // and the whole name is kept.
                                if (strName.LastIndexOf("DLPOut") > 0)
                                {
                                    strName = strName.Substring(strName.LastIndexOf("&") + 1);
                                }
                            }
                            fileInfo["fileId"] = file["id"];
                            // The display name is the resolved folder path, a backslash and the
                            // cleaned name, built the same way as in the operation-count report.
                            fileInfo["fileName"] = CommonHelper.ReplacetopFolderName(WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(file["path"] as string)) + "\\" + strName;
                            fileInfo["fileVerCode"] = file["code"];
                            fileInfo["fileCurSize"] = file["size"];
                            string fileCreateOperatorName = file["creatorName"].ToString();
                            string fileCreateOperatorDepartmentName = "";
                            int userId;
                            // The creator shows as the stored creatorName unless creatorId parses
                            // and the user service finds that user, in which case it becomes "Name
                            // (Account)" and the user's main department name is also taken.
                            if (Int32.TryParse(file["creatorId"].ToString(), out userId))
                            {
                                UserInfo userInfoa = OrgServiceFactory.UserService.GetUserByIdentityId(userId, true);
                                if (userInfoa != null)
                                {
                                    fileCreateOperatorName = ((BasicInfo)userInfoa).Name + " (" + ((BasicInfo)userInfoa).Account + ")";
                                    fileCreateOperatorDepartmentName = (userInfoa.MainDepartmentName);
                                }

                            }

                            fileInfo["fileCreateOperatorName"] = fileCreateOperatorName;
                            fileInfo["fileCreateTime"] = file["createTime"];
                            fileInfo["fileModifyOperator"] = file["editorName"];
                            fileInfo["fileModifyTime"] = file["modifyTime"];
                            fileInfo["securityLevelName"] = file["securityLevelName"];
                            fileInfo["departmentName"] = fileCreateOperatorDepartmentName;
                            fileInfo["extName"] = file["extName"];
                            fileInfo["fileCurVerNumStr"] = file["lastVerNumStr"];
                            fileInfo["fileRemark"] = file["remark"];
                            fileList.Add(fileInfo);
                        }
                    }
                    else
                    {
                        // With no hits, a zero-count message is added and a single row of empty
                        // strings is returned so the client table still receives one row with
                        // every column key present.
                        result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
                        Dictionary<string, object> file = new Dictionary<string, object>();
                        file["fileId"] = ("");
                        file["fileName"] = ("");
                        file["fileCurSize"] = ("");
                        file["fileCreateOperatorName"] = ("");
                        file["fileCreateTime"] = ("");
                        file["fileModifyOperator"] = ("");
                        file["fileModifyTime"] = ("");
                        file["securityLevelName"] = ("");
                        file["departmentName"] = ("");
                        file["extName"] = ("");
                        file["fileCurVerNumStr"] = ("");
                        file["fileRemark"] = ("");
                        fileList.Add(file);
                    }
                    result["fileList"] = fileList;
                }
                // result and totalCount are written for every return code, while fileList exists
                // only when the code was 0.
                result["result"] = resultip;
                result["totalCount"] = totalCount;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed number or boolean conversion of the paging and
                // sort inputs, is reported as result 1 with the exception text instead of
                // propagating.
                result["result"] = 1;
                result["message"] = ex.Message;
            }
        }

        /// <summary>
        /// 关键字搜索得到的列表
        /// </summary>
        public void GetAllFileList(Dictionary<string, object> result)
        {
            // dataTotal is a long because the search service reports its hit count through a long
            // ref parameter.
            long dataTotal = 0;

            int pageNum = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "pageNum", "1"));
            int pageSize = Convert.ToInt32(RequestExtend.Get(this.Context.Request, "pageSize", int.MaxValue.ToString()));
            string personalFolderHidden = RequestExtend.Get(this.Context.Request, "personalFolderHidden", "false");
            string sortField = RequestExtend.Get(this.Context.Request, "sortField", "file_modifyTime").ToLower();
            bool sortDesc = Convert.ToBoolean(RequestExtend.Get(this.Context.Request, "sortDesc", "true"));

            IList<FileData> fileDatas = new List<FileData>();

            //高级搜索
            StringBuilder searchStr = new StringBuilder(256);
            var folderId = RequestExtend.Get(this.Context.Request, "folderId");
            // bool.Parse accepts only "true" or "false" in any case and throws otherwise; when the
            // flag is true, the folder is loaded by its numeric id and, if its stored path begins
            // with "2\", the folder filter is switched to folder 2 itself.
            if (bool.Parse(personalFolderHidden))
            {
                IEDoc2Folder folder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(folderId), out folder);
                if (folder.FolderPath.StartsWith("2\\"))
                {
                    folderId = "2";
                }
            }
            if (!string.IsNullOrWhiteSpace(folderId))
            {
                // The literal writes four backslashes after the id, so folder 12 yields the clause
                // filepath:12\\\\ as the first part of the query.
                searchStr.AppendFormat("filepath:{0}\\\\\\\\", folderId);
            }
            string fileName = RequestExtend.Get(this.Context.Request, "fileName");
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // Each further non-blank filter is appended as " AND field:value" with the request
                // value inserted verbatim, so any query syntax in the value becomes part of the
                // search expression.
                searchStr.AppendFormat(" AND filename:{0}", fileName);
            }
            string fileVerNo = RequestExtend.Get(this.Context.Request, "fileCurVerNumStr");
            if (!string.IsNullOrWhiteSpace(fileVerNo))
            {
                searchStr.AppendFormat(" AND filecurvernumstr:{0}", fileVerNo);
            }
            string fileCreator = RequestExtend.Get(this.Context.Request, "fileCreator");
            if (!string.IsNullOrWhiteSpace(fileCreator))
            {
                searchStr.AppendFormat(" AND filecreateoperator:{0}", fileCreator);
            }
            string fileModifyOperator = RequestExtend.Get(this.Context.Request, "fileModifyOperator");
            if (!string.IsNullOrWhiteSpace(fileModifyOperator))
            {
                searchStr.AppendFormat(" AND filemodifyoperator:{0}", fileModifyOperator);
            }
            string fileSecurityLevel = RequestExtend.Get(this.Context.Request, "fileSecurityLevel");
            if (!string.IsNullOrWhiteSpace(fileSecurityLevel))
            {
                searchStr.AppendFormat(" AND filesecuritylevel:{0}", fileSecurityLevel);
            }
            string fileExtName = RequestExtend.Get(this.Context.Request, "fileExtName");
            if (!string.IsNullOrWhiteSpace(fileExtName))
            {
                searchStr.AppendFormat(" AND fileextname:{0}", fileExtName);
            }
            string fileRemark = RequestExtend.Get(this.Context.Request, "fileRemark");
            if (!string.IsNullOrWhiteSpace(fileRemark))
            {
                searchStr.AppendFormat(" AND fileremark:{0}", fileRemark);
            }
            string fileNumStr = RequestExtend.Get(this.Context.Request, "fileCurVerNumStr");
            if (!string.IsNullOrWhiteSpace(fileNumStr))
            {
                searchStr.AppendFormat(" AND filenumstr:{0}", fileNumStr);
            }
            string fileContent = RequestExtend.Get(this.Context.Request, "fileContent");
            if (!string.IsNullOrWhiteSpace(fileContent))
            {
                searchStr.AppendFormat(" AND filecontent:{0}", fileContent);
            }
            string fileCode = RequestExtend.Get(this.Context.Request, "fileVerCode");
            if (!string.IsNullOrWhiteSpace(fileCode))
            {
                searchStr.AppendFormat(" AND filecode:{0}", fileCode);
            }
            string fileCreateTimeStart = RequestExtend.Get(this.Context.Request, "fileCreateTimeStart");
            string fileCreateTimeEnd = RequestExtend.Get(this.Context.Request, "fileCreateTimeEnd");
            // A create-time range is added when either bound is given; a missing start becomes
            // DateTime.MinValue and a missing end DateTime.MaxValue, both in the current culture's
            // ToString format, giving " AND filecreatetime:[S TO E]".
            if ((!string.IsNullOrWhiteSpace(fileCreateTimeStart)) || (!string.IsNullOrWhiteSpace(fileCreateTimeEnd)))
            {
                if (string.IsNullOrWhiteSpace(fileCreateTimeStart))
                {
                    fileCreateTimeStart = DateTime.MinValue.ToString();
                }
                if (string.IsNullOrWhiteSpace(fileCreateTimeEnd))
                {
                    fileCreateTimeEnd = DateTime.MaxValue.ToString();
                }
                searchStr.AppendFormat(" AND filecreatetime:[{0} TO {1}]", fileCreateTimeStart, fileCreateTimeEnd);
            }
            string fileModifyTimeStart = RequestExtend.Get(this.Context.Request, "fileModifyTimeStart");
            string fileModifyTimeEnd = RequestExtend.Get(this.Context.Request, "fileModifyTimeEnd");
            // Same open-ended range rule as the create time, applied to the modify-time bounds.
            if ((!string.IsNullOrWhiteSpace(fileModifyTimeStart)) || (!string.IsNullOrWhiteSpace(fileModifyTimeEnd)))
            {
                if (string.IsNullOrWhiteSpace(fileModifyTimeStart))
                {
                    fileModifyTimeStart = DateTime.MinValue.ToString();
                }
                if (string.IsNullOrWhiteSpace(fileModifyTimeEnd))
                {
                    fileModifyTimeEnd = DateTime.MaxValue.ToString();
                }
                searchStr.AppendFormat(" AND filemodifytime:[{0} TO {1}]", fileModifyTimeStart, fileModifyTimeEnd);
            }

            var searchString = searchStr.ToString();
            // Without a folder clause the query would begin with " AND"; the first four characters
            // are dropped, so " AND filename:a" becomes " filename:a" with its leading space kept.
            if (searchString.StartsWith(" AND"))
            {
                searchString = searchString.Substring(4, searchString.Length - 4);
            }
            // The search service returns a status code and fills the hit count and the hits of the
            // requested page through ref parameters.
            int resultip = WebsiteUtility.Instance.SearchManagement.FileSearch(searchString, pageNum, pageSize, ref dataTotal, ref fileDatas);
            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            if (fileDatas != null && fileDatas.Count > 0)
            {
                foreach (var file in fileDatas)
                {
                    Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                    fileInfo["fileId"] = file.FileId;
                    // Each hit's display name is its resolved folder path plus a backslash and the
                    // file name, as in the other list methods.
                    fileInfo["fileName"] = CommonHelper.ReplacetopFolderName(WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(file.FilePath)) + "\\" + file.FileName;
                    fileInfo["fileVerCode"] = file.FileCode;
                    fileInfo["fileCurSize"] = file.FileSize;
                    // One user-service call per hit; when no user is found the numeric creator id
                    // is shown and no departmentName key is written for that row.
                    var user = OrgServiceFactory.UserService.GetUserByIdentityId(file.FileCreateOperator, true);
                    if (user == null)
                    {
                        fileInfo["fileCreateOperatorName"] = file.FileCreateOperator;
                    }
                    else
                    {
                        fileInfo["fileCreateOperatorName"] = user.Name + " (" + user.Account + ")";
                        fileInfo["departmentName"] = user.MainDepartmentName;
                    }
                    fileInfo["fileCreateTime"] = file.FileCreateTime;
                    fileInfo["fileModifyTime"] = file.FileModifyTime;
                    fileInfo["securityLevelName"] = file.SecurityLevelName;
                    fileInfo["extName"] = file.FileExtName;
                    // The version number is formatted with one decimal, so 2 becomes "2.0" and
                    // 1.25 becomes "1.3".
                    fileInfo["fileCurVerNumStr"] = file.FileNumStr.ToString("f1");
                    fileInfo["fileRemark"] = file.FileRemark;
                    fileInfo["fileExpirationTime"] = file.FileExpirationTime;
                    fileList.Add(fileInfo);
                }
            }
            // An empty search gives an empty fileList here, with no placeholder row, unlike the
            // other two list methods.
            result["fileList"] = fileList;
            result["result"] = resultip;
            result["totalCount"] = dataTotal;
        }

        /// <summary>
        /// 关键字搜索得到的列表 II
        /// </summary>
        public void GetAllFileListII(Dictionary<string, object> result)
        {
            // fileData collects every page, fileDatas receives each later page before it is
            // appended.
            long dataTotal = 0;// 总条数
            int resultip;
            int pageNum;
            int pageSize;
            IList<FileData> fileData;// 总的结果
            IList<FileData> fileDatas;// 每次获取的结果

            try
            {
                // Paging comes from form values with defaults page 1 and 10000 rows; the sort
                // direction is read with a default of descending.
                pageNum = PageHelper.GetFormValue("pageNum", 1);
                pageSize = PageHelper.GetFormValue("pageSize", 10000);
                sortFieldMapping();
                bool sortDesc = PageHelper.GetFormValue("sortDesc", true);

                fileData = new List<FileData>();
                fileDatas = new List<FileData>();

                //高级搜索
                StringBuilder searchStr = new StringBuilder(256);
                // The folder clause is added only for a positive id, so the default -1 and 0
                // search without a folder restriction.
                int folderId = PageHelper.GetFormValue("folderId", -1);
                if (folderId > 0)
                {
                    searchStr.AppendFormat("filepath:{0}\\\\\\\\", folderId);
                }
                string fileName = PageHelper.GetFormValue("fileName", "");
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    searchStr.AppendFormat(" AND filename:{0}", fileName);
                }
                string fileVerNo = PageHelper.GetFormValue("fileCurVerNumStr", "");
                if (!string.IsNullOrWhiteSpace(fileVerNo))
                {
                    searchStr.AppendFormat(" AND filecurvernumstr:{0}", fileVerNo);
                }
                string fileCreator = PageHelper.GetFormValue("fileCreator", "");
                if (!string.IsNullOrWhiteSpace(fileCreator))
                {
                    searchStr.AppendFormat(" AND filecreateoperator:{0}", fileCreator);
                }
                string fileModifyOperator = PageHelper.GetFormValue("fileModifyOperator", "");
                if (!string.IsNullOrWhiteSpace(fileModifyOperator))
                {
                    searchStr.AppendFormat(" AND filemodifyoperator:{0}", fileModifyOperator);
                }
                string fileSecurityLevel = PageHelper.GetFormValue("fileSecurityLevel", "");
                if (!string.IsNullOrWhiteSpace(fileSecurityLevel))
                {
                    // The security level here filters on the securitylevelId field, matching the
                    // numeric SecurityLevelId later used to look up level names.
                    searchStr.AppendFormat(" AND securitylevelId:{0}", fileSecurityLevel);
                }
                string fileExtName = PageHelper.GetFormValue("fileExtName", "");
                if (!string.IsNullOrWhiteSpace(fileExtName))
                {
                    searchStr.AppendFormat(" AND fileextname:{0}", fileExtName);
                }
                string fileRemark = PageHelper.GetFormValue("fileRemark", "");
                if (!string.IsNullOrWhiteSpace(fileRemark))
                {
                    searchStr.AppendFormat(" AND fileremark:{0}", fileRemark);
                }
                string fileNumStr = PageHelper.GetFormValue("fileCurVerNumStr", "");
                if (!string.IsNullOrWhiteSpace(fileNumStr))
                {
                    searchStr.AppendFormat(" AND filenumstr:{0}", fileNumStr);
                }
                string fileContent = PageHelper.GetFormValue("fileContent", "");
                if (!string.IsNullOrWhiteSpace(fileContent))
                {
                    searchStr.AppendFormat(" AND filecontent:{0}", fileContent);
                }
                string fileCode = PageHelper.GetFormValue("fileVerCode", "");
                if (!string.IsNullOrWhiteSpace(fileCode))
                {
                    searchStr.AppendFormat(" AND filecode:{0}", fileCode);
                }
                string fileCreateTimeStart = PageHelper.GetFormValue("fileCreateTimeStart", "");
                string fileCreateTimeEnd = PageHelper.GetFormValue("fileCreateTimeEnd", "");
                if ((!string.IsNullOrWhiteSpace(fileCreateTimeStart)) || (!string.IsNullOrWhiteSpace(fileCreateTimeEnd)))
                {
                    if (string.IsNullOrWhiteSpace(fileCreateTimeStart))
                    {
                        fileCreateTimeStart = DateTime.MinValue.ToString();
                    }
                    if (string.IsNullOrWhiteSpace(fileCreateTimeEnd))
                    {
                        fileCreateTimeEnd = DateTime.MaxValue.ToString();
                    }
                    searchStr.AppendFormat(" AND filecreatetime:[{0} TO {1}]", fileCreateTimeStart, fileCreateTimeEnd);
                }
                string fileModifyTimeStart = PageHelper.GetFormValue("fileModifyTimeStart", "");
                string fileModifyTimeEnd = PageHelper.GetFormValue("fileModifyTimeEnd", "");
                if ((!string.IsNullOrWhiteSpace(fileModifyTimeStart)) || (!string.IsNullOrWhiteSpace(fileModifyTimeEnd)))
                {
                    if (string.IsNullOrWhiteSpace(fileModifyTimeStart))
                    {
                        fileModifyTimeStart = DateTime.MinValue.ToString();
                    }
                    if (string.IsNullOrWhiteSpace(fileModifyTimeEnd))
                    {
                        fileModifyTimeEnd = DateTime.MaxValue.ToString();
                    }
                    searchStr.AppendFormat(" AND filemodifytime:[{0} TO {1}]", fileModifyTimeStart, fileModifyTimeEnd);
                }

                var searchString1 = searchStr.ToString();
                if (searchString1.StartsWith(" AND"))
                {
                    searchString1 = searchString1.Substring(4, searchString1.Length - 4);
                }
                // The first call fetches the requested page and sets dataTotal, which drives how
                // many further pages are fetched.
                resultip = WebsiteUtility.Instance.SearchManagement.FileSearch(searchString1, pageNum, pageSize, ref dataTotal, ref fileData);

                // The page count is rounded up: 25000 hits with pageSize 10000 give 3 pages, so
                // starting from page 1 the loop fetches pages 2 and 3. A pageSize of 0 makes this
                // decimal division throw, which the catch turns into result 1.
                decimal totalPageNum = Math.Ceiling(Convert.ToDecimal(dataTotal) / Convert.ToDecimal(pageSize));
                for (int i = pageNum + 1; i <= totalPageNum;)
                {
                    // Return codes are added together, so the final resultip is non-zero when any
                    // page call returns a non-zero code.
                    resultip += WebsiteUtility.Instance.SearchManagement.FileSearch(searchString1, i++, pageSize, ref dataTotal, ref fileDatas);
                    // A later page is appended only when both it and the accumulated list are
                    // non-empty, so nothing is added after an empty first page.
                    if (fileDatas != null && fileDatas.Any() && fileData != null && fileData.Any())
                    {
                        for (int j = 0; j < fileDatas.Count; j++)
                        {
                            fileData.Add(fileDatas[j]);
                        }
                    }
                }

                List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
                // With no hits, the method returns early with the zero-count message and one
                // placeholder row of empty strings, including fileExpirationTime.
                if (fileData.Count == 0)
                {
                    result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
                    Dictionary<string, object> file = new Dictionary<string, object>();
                    file["fileId"] = ("");
                    file["fileName"] = ("");
                    file["fileCurSize"] = ("");
                    file["fileCreateOperatorName"] = ("");
                    file["fileCreateTime"] = ("");
                    file["fileModifyOperator"] = ("");
                    file["fileModifyTime"] = ("");
                    file["securityLevelName"] = ("");
                    file["departmentName"] = ("");
                    file["extName"] = ("");
                    file["fileCurVerNumStr"] = ("");
                    file["fileRemark"] = ("");
                    file["fileExpirationTime"] = ("");
                    fileList.Add(file);
                    result["fileList"] = fileList;
                    result["result"] = resultip;
                    result["totalCount"] = dataTotal;
                    return;

                }

                //批量处理：查文件路径
                var fileFolderPathlist = new List<Dictionary<string, object>>();
                Dictionary<string, object> filepathItem = null;
                // Distinct on the anonymous type compares by value, so each folder path is
                // resolved to its display path once, however many hits share it.
                foreach (var item in fileData.Select(x => new { path = x.FilePath }).Distinct().ToList())
                {
                    filepathItem = new Dictionary<string, object>();
                    filepathItem["path"] = item.path;
                    filepathItem["pathA"] = CommonHelper.ReplacetopFolderName(WebsiteUtility.Instance.DocumentManagement.GetActualFolderPath(item.path.ToString()));
                    fileFolderPathlist.Add(filepathItem);
                }

                //批量处理：查安全密级
                var securitylist = new List<Dictionary<string, object>>();
                Dictionary<string, object> sitem = null;
                string levelName = null;
                // Only levels above 0 are looked up, one GetSecurityLevel call per distinct level
                // id, and each id is stored with its name.
                foreach (var item in fileData.Where(x => x.SecurityLevelId > 0).Select(x => new { levelId = x.SecurityLevelId }).Distinct().ToArray())
                {
                    sitem = new Dictionary<string, object>();
                    WebsiteUtility.Instance.DocumentManagement.GetSecurityLevel(item.levelId, out levelName);
                    sitem["id"] = item.levelId;
                    sitem["name"] = levelName;
                    securitylist.Add(sitem);
                }

                //批量处理：查用户：创建、修改
                var userids = new List<int>();
                // Creator and modifier ids of all hits are collected and fetched in one
                // GetUsersByIds call, then keyed by IdentityId for lookups per row.
                userids.AddRange(fileData.Select(x => x.FileCreateOperator).ToList());
                userids.AddRange(fileData.Select(x => x.FileModifyOperator).ToList());
                var userdict = OrgServiceFactory.UserService.GetUsersByIds(userids.Distinct().ToList()).ToDictionary(x => x.IdentityId, x => x);

                foreach (FileData file in fileData)
                {
                    Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                    string strName = string.Empty;
                    if (file.FileName != null)
                    {
                        strName = file.FileName.ToString();
                        if (strName.LastIndexOf("DLPOut") > 0)
                        {
                            strName = strName.Substring(strName.LastIndexOf("&") + 1);
                        }
                    }
                    fileInfo["fileId"] = file.FileId;

                    // The path list was built from the same hits, so a matching entry is found for
                    // every FilePath and its display path is prefixed to the cleaned name.
                    fileInfo["fileName"] = fileFolderPathlist.Where(p => p["path"].Equals(file.FilePath)).FirstOrDefault()["pathA"]?.ToString() + "\\" + strName;
                    fileInfo["fileVerCode"] = file.FileCode;

                    // The size goes out as human-readable text from GetSize, e.g. 1536000 becomes
                    // "1.46 MB", rather than a raw number.
                    fileInfo["fileCurSize"] = GetSize(file.FileSize);

                    string fileCreateOperatorName;
                    UserInfo userInfoA;
                    // A creator found in the user dictionary shows as "Name (Account)"; an unknown
                    // creator id gives an empty string rather than the numeric id.
                    if (userdict.TryGetValue(file.FileCreateOperator, out userInfoA))
                    {
                        fileCreateOperatorName = ((BasicInfo)userInfoA).Name + " (" + ((BasicInfo)userInfoA).Account + ")";
                    }
                    else
                    {
                        fileCreateOperatorName = "";
                    }
                    fileInfo["fileCreateOperatorName"] = fileCreateOperatorName;

                    UserInfo userInfob;
                    // The modifier is shown by name only, without the account suffix used for the
                    // creator.
                    if (userdict.TryGetValue(file.FileModifyOperator, out userInfob))
                    {
                        fileInfo["fileModifyOperator"] = userInfob.Name;
                    }
                    else
                    {
                        fileInfo["fileModifyOperator"] = "";
                    }

                    fileInfo["fileCreateTime"] = file.FileCreateTime;
                    fileInfo["fileModifyTime"] = file.FileModifyTime;
                    // A level above 0 takes its name from the batch lookup by comparing ids as
                    // strings; level 0 or no looked-up levels give an empty name.
                    if (file.SecurityLevelId>0 && securitylist.Count > 0)
                    {
                        fileInfo["securityLevelName"] = securitylist.Where(x => x["id"].ToString().Equals(file.SecurityLevelId.ToString())).FirstOrDefault()["name"].ToString();
                    }
                    else
                    {
                        fileInfo["securityLevelName"] = "";
                    }

                    // TryGetValue leaves userInfoA null when the creator was not found, so the
                    // department is looked up only for known creators, with one service call per
                    // row.
                    DepartmentInfo departmentInfo = null;
                    if (userInfoA != null)
                    {
                        departmentInfo = OrgServiceFactory.DepartmentService.GetDepartmentById(userInfoA.MainDepartmentId);
                    }
                    fileInfo["departmentName"] = departmentInfo != null ? departmentInfo.Name : "";

                    fileInfo["extName"] = file.FileExtName;
                    fileInfo["fileCurVerNumStr"] = file.FileNumStr.ToString("f1");
                    fileInfo["fileRemark"] = file.FileRemark;
                    fileInfo["fileExpirationTime"] = file.FileExpirationTime;
                    fileList.Add(fileInfo);
                }

                result["fileList"] = fileList;
                result["result"] = resultip;
                result["totalCount"] = dataTotal;
            }
            catch (Exception ex)
            {
                // Any exception during the search or enrichment is reported as result 1 with the
                // exception message; no partial fileList is returned in that case.
                result["result"] = 1;
                result["message"] = ex.Message;
            }
        }


        /// <summary>
        /// 排序字段映射
        /// </summary>
        private string sortFieldMapping()
        {
            // Maps a client column name from the request to a service sort column with the same
            // table as the list method above; unlisted names and the default "file_modifyTime"
            // come back unchanged.
            string sortField = RequestExtend.Get(this.Context.Request, "sortField", "file_modifyTime");
            switch (sortField)
            {
                case "fileName":
                    sortField = "file_name";
                    break;
                case "fileVerCode":
                    sortField = "file_curCode";
                    break;
                case "fileCurSize":
                    sortField = "file_curSize";
                    break;
                case "departmentName":
                    sortField = "departmentName";
                    break;
                case "extName":
                    sortField = "file_lastVerExtName";
                    break;
                case "fileCurVerNumStr":
                    sortField = "file_curVerNumStr";
                    break;
                case "fileCreateTime":
                    sortField = "file_createTime";
                    break;
                case "fileCreator":
                    sortField = "file_createOperator";
                    break;
                case "fileModifyOperator":
                    sortField = "file_modifyOperator";
                    break;
                case "fileModifyTime":
                    sortField = "file_modifyTime";
                    break;
                case "fileRemark":
                    sortField = "file_remark";
                    break;
                default:
                    break;
            }
            return sortField;
        }

        public string GetSize(double size)
        {
            // Divides by 1024 while the value exceeds 900 and counts the steps, so 1536000 goes to
            // 1500 (step 1) and then 1.46484375 (step 2), giving "1.46 MB"; values up to 900, such
            // as 900 itself, stay in bytes.
            int type = 0;//转换等级
            while (size > 900)
            {
                type++;
                size /= 1024;
            }
            string len = size.ToString();
            // The text is cut, not rounded, to at most two digits after the "." separator:
            // "1.46484375" becomes "1.46", and a whole number such as "512" is kept as is.
            var lengthLimite = len.IndexOf(".") > -1 ? Math.Min(len.IndexOf(".") + 3, len.Length) : len.Length;
            len = len.Substring(0, lengthLimite);
            string strSize = "";
            // The step count picks the unit label; a count above 5 matches no case and returns an
            // empty string.
            switch (type)
            {
                case 0:
                    strSize = (len + " Bytes");
                    break;
                case 1:
                    strSize = (len + " KB");
                    break;
                case 2:
                    strSize = (len + " MB");
                    break;
                case 3:
                    strSize = (len + " GB");
                    break;
                case 4:
                    strSize = (len + " TB");
                    break;
                case 5:
                    strSize = (len + " EB");
                    break;
            }
            return strSize;
        }

        /// <summary>
        /// 获取人员搜索字段
        /// </summary>
        private string GetUserSearchStr(string[] ids)
        {
            // Joins the positive numeric ids with " or ": ["3", "0", "7"] gives "3 or 7", and ids
            // that are not numbers or not above 0 are skipped.
            StringBuilder searchStr = new StringBuilder();


            for (int i = 0; i < ids.Length; i++)
            {
                int operatorId = ConvertObjectToInte32(ids[i], -1);

                if (operatorId > 0)
                {
                    if (i != 0)
                    {
                        searchStr.Append(string.Format(" or {0}", operatorId));
                    }
                    else
                    {
                        searchStr.Append(string.Format("{0}", operatorId));
                    }
                }
            }


            return searchStr.ToString();
        }


        public int ConvertObjectToInte32(object obj, int defualtValue)
        {
            // Null, empty or blank input returns the default; otherwise the text is parsed as an
            // int, so "42" gives 42 while "4.2" or "abc" give the default.
            if (obj == null || string.IsNullOrEmpty(obj.ToString().Trim()))
            {
                return defualtValue;
            }

            int index;
            if (int.TryParse(obj.ToString(), out index))
            {
                return index;
            }
            return defualtValue;
        }

        public static string GetSearchXml(string searchTerm, string searchValue)
        {
            // Returns one required clause built by GetAdvanceSearchStr with an empty relation:
            // term "filename" and value "a" give " +filename:(a)".
            string xml = string.Empty;

            xml = xml + GetAdvanceSearchStr("", searchTerm, searchValue);

            return xml;
        }

        public static string GetSearchConditionConfig(string id, string type, string compare, string relation,
            string value1, string value2)
        {
            // Builds one condition element with id, type, compare and relation as element text and
            // both values inside CDATA; GetCondition below produces the same element but takes
            // type before id.
            StringBuilder retval = new StringBuilder();
            retval.Append("<condition>");
            retval.Append("<id>" + id + "</id>");
            retval.Append("<type>" + type + "</type>");
            retval.Append("<compare>" + compare + "</compare>");
            retval.Append("<relation>" + relation + "</relation>");
            retval.Append("<value1>" + "<![CDATA[" + value1 + "]]>" + "</value1>");
            retval.Append("<value2>" + "<![CDATA[" + value2 + "]]>" + "</value2>");
            retval.Append("</condition>");
            return retval.ToString();
        }

        public static string GetAdvanceSearchStr(string relation, string searchTerm, string searchValue)
        {
            string searchStr = string.Empty;
            // Always prefixes the clause with "+" and then the relation, so relation "" gives "
            // +term:(value)" and relation "-" gives " +-term:(value)".
            searchStr = " " + "+" + relation + searchTerm + ":(" + searchValue + ")";
            return searchStr;
        }

        public static string GetAllSearchStr(string searchString, string searchtype, string searchHistory, string searchSort, string searchCondition)
        {
            // Extends the search envelope with a conditions element holding the given condition
            // XML; only searchString is wrapped in CDATA, the other values are inserted as element
            // text.
            return
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Search>" +
                "<SearchCondition>" +
                "<SearchString>" + "<![CDATA[" + searchString + "]]>" + "</SearchString>" +
                "<SearchType>" + searchtype + "</SearchType>" +
                "<SearchHistory>" + searchHistory + "</SearchHistory>" +
                "<SearchSort>" + searchSort + "</SearchSort>" +
                "</SearchCondition>" +
                "<conditions>" + searchCondition + "</conditions>" +
                "</Search>";
        }

        // 获取搜索结果文档文件夹
        protected int GetFileAndFolderByIdsNoPerm(string fileIds, int pageSize, string sortField, bool isDesc, out IDocListInfo docListInfo)
        {
            // Requests page 1 of the given ids with pageSize as the row cap and "basic:" plus the
            // sort field as the sort name; isDesc is written in lower case, so true gives
            // <SortDesc>true</SortDesc>. fileIds is the comma-separated id list.
            string searchOption = string.Format("<GetListArgs><PageNum>1</PageNum><PageSize>{0}</PageSize><SortInfoName>basic:{1}</SortInfoName><SortDesc>{2}</SortDesc></GetListArgs>", pageSize, sortField, isDesc.ToString().ToLower());
            return WebsiteUtility.Instance.DocumentManagement.GetFileByFileIds(WebsiteUtility.CurrentUserToken, fileIds, 0, searchOption, out docListInfo);
        }

        // 获取搜索结果文档文件夹
        protected int GetFileAndFolderByIds(int[] fileIds, int pageSize, string sortField, bool isDesc, out IDocListInfo docListInfo)
        {
            // Same list arguments as the method above, but takes the ids as an int array and
            // fetches through GetMapFiles.
            string searchOption = string.Format("<GetListArgs><PageNum>1</PageNum><PageSize>{0}</PageSize><SortInfoName>basic:{1}</SortInfoName><SortDesc>{2}</SortDesc></GetListArgs>", pageSize, sortField, isDesc.ToString().ToLower());
            return WebsiteUtility.Instance.DocumentManagement.GetMapFiles(WebsiteUtility.CurrentUserToken, fileIds, 0, searchOption, out docListInfo);
        }

        /// <summary>
        /// 获取元数据XML
        /// </summary>
        private Dictionary<string, string> GetMateXml(string data)
        {
            // Turns a JSON array of metadata conditions into a query string and matching condition
            // XML, returned under "searchStr" and "condition"; null or empty input returns an
            // empty dictionary with neither key.
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(data))
            {
                return retVal;
            }

            List<EdocMetaAttrSearchWhereInfo> conditions = JsonConvert.DeserializeObject<List<EdocMetaAttrSearchWhereInfo>>(data);
            // typeStr is a template formatted in place per condition into a field prefix such as
            // "metaatrr7_t:" for attribute 7 of type text, and is reset to the template at the end
            // of each iteration.
            string typeStr = "metaatrr{0}_{1}:";
            string compare = string.Empty;
            string type = string.Empty;
            string value = string.Empty;
            // relation starts as "0" and is set to "1" when an And condition is met; it is written
            // into every condition element built afterwards.
            string relation = "0";
            string value1 = string.Empty;
            string value2 = string.Empty;
            string searchStr = string.Empty;
            string searchString = string.Empty;
            string conditionXml = string.Empty;

            for (int i = 0; i < conditions.Count; i++)
            {
                EdocMetaAttrSearchWhereInfo model = conditions[i];
                #region 格式化搜索条件

                List<string> tempValue;
                switch (model.MetaAttrType)
                {
                    // 文本
                    case "C0613A11-E963-4543-8F6B-F48B4454DA81":
                        // Text values are searched with wildcards on both sides: value "abc" gives
                        // "((*abc*))" with compare code 1.
                        type = "MelvoZa.Meta.String";
                        compare = "1";
                        value = model.MetaAttrValue;
                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "t");
                        searchStr = string.Format("((*{0}*))", model.MetaAttrValue);
                        break;
                    // 数值
                    case "C0613A11-E963-4543-8F6B-F48B4454DA82":
                        type = "MelvoZa.Meta.Number";
                        value = model.MetaAttrValue;
                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "d");
                        // Number comparisons become range clauses with compare codes 0 to 4:
                        // greater "{5 TO *}", equal "5", less "{* TO 5}", greater-or-equal "[5 TO
                        // *]", less-or-equal "[* TO 5]"; as in Lucene range syntax, braces exclude
                        // the bound and brackets include it.
                        if (model.MetaAttrValueEnum == EdocMetaSearchEnum.Greater)
                        {
                            searchStr = "{" + model.MetaAttrValue + " TO *}";
                            compare = "0";
                        }
                        else if (model.MetaAttrValueEnum == EdocMetaSearchEnum.Equal)
                        {
                            searchStr = model.MetaAttrValue;
                            compare = "1";
                        }
                        else if (model.MetaAttrValueEnum == EdocMetaSearchEnum.Less)
                        {
                            searchStr = "{* TO " + model.MetaAttrValue + "}";
                            compare = "2";
                        }
                        else if (model.MetaAttrValueEnum == EdocMetaSearchEnum.GreaterOrEqual)
                        {
                            searchStr = "[" + model.MetaAttrValue + " TO *]";
                            compare = "3";
                        }
                        else if (model.MetaAttrValueEnum == EdocMetaSearchEnum.LessOrEqual)
                        {
                            searchStr = "[* TO " + model.MetaAttrValue + "]";
                            compare = "4";
                        }

                        break;
                    // 布尔值
                    case "C0613A11-E963-4543-8F6B-F48B4454DA87":
                        type = "MelvoZa.Meta.Boolean";
                        compare = "0";
                        value = model.MetaAttrValue;
                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "b");
                        searchStr = string.Format("({0})", model.MetaAttrValue);
                        // The query keeps the raw boolean text, while the condition XML stores "1"
                        // for "true" in any case and "0" for every other value.
                        value = value.ToLower() == "true" ? "1" : "0";
                        break;
                    // 日期
                    case "C0613A11-E963-4543-8F6B-F48B4454DA83":
                        type = "MelvoZa.Meta.DateTime";
                        compare = "";
                        typeStr = string.Format(typeStr, model.MetaAttrId, "dt");
                        // Date values arrive as "start/end" with "*" for an open side; a value
                        // without "/" makes tempValue[1] throw, and the exception leaves this
                        // method.
                        tempValue = model.MetaAttrValue.Split('/').ToList();
                        value = tempValue[0].Trim();
                        value2 = tempValue[1].Trim();
                        if (value == "*" && value2 == "*")
                        {
                            searchStr = "[* TO *]";
                            value = "";
                            value2 = "";
                        }
                        else if (value == "*" && value2 != "*")
                        {
                            searchStr = string.Format("[* TO {0}]", value2 + "T23:59:59.999Z");
                            value = "";
                        }
                        else if (value != "*" && value2 == "*")
                        {
                            searchStr = string.Format("[{0} TO *]", value + "T00:00:00.000Z");
                            value2 = "";
                        }
                        else if (value != "*" && value2 != "*")
                        {
                            searchStr = string.Format("[{0} TO {1}]", value + "T00:00:00.000Z", value2 + "T23:59:59.999Z");
                        }
                        break;
                    // 选项
                    case "C0613A11-E963-4543-8F6B-F48B4454DA85":
                        type = "MelvoZa.Meta.Option";
                        compare = "0";
                        tempValue = model.MetaAttrValue.Split('/').ToList();
                        // Several options separated by "/" become parenthesised terms joined by a
                        // backslash: "a/b/c" gives "(a)\(b)\(c)", while a single option stays as
                        // typed; the query wraps the result once more in parentheses.
                        if (tempValue.Count > 1)
                        {
                            value = string.Empty;
                            for (int m = 0; m < tempValue.Count; m++)
                            {
                                value = value + "(" + tempValue[m] + ")";

                                if (m < tempValue.Count - 1)
                                {
                                    value += @"\";
                                }
                            }
                        }
                        else
                        {
                            value = model.MetaAttrValue;
                        }

                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "op");
                        searchStr = string.Format("({0})", value);
                        break;
                    // 文件
                    case "C0613A11-E963-4543-8F6B-F48B4454DA88":
                        // File, folder and member attributes share the "i" field suffix and an
                        // empty compare code, and are queried as the raw value in parentheses.
                        type = "MelvoZa.Meta.File";
                        compare = "";
                        value = model.MetaAttrValue;
                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "i");
                        searchStr = string.Format("({0})", value);
                        break;
                    // 文件夹
                    case "C0613A11-E963-4543-8F6B-F48B4454DA89":
                        type = "MelvoZa.Meta.Folder";
                        compare = "";
                        value = model.MetaAttrValue;
                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "i");
                        searchStr = string.Format("({0})", value);
                        break;
                    // 人员
                    case "C0613A11-E963-4543-8F6B-F48B4454DA86":
                        type = "MelvoZa.Meta.Member";
                        compare = "";
                        value = model.MetaAttrValue;
                        value2 = string.Empty;
                        typeStr = string.Format(typeStr, model.MetaAttrId, "i");
                        searchStr = string.Format("({0})", value);
                        break;
                    default:
                        break;
                }
                #endregion

                // The field prefix and fragment form one clause, e.g. "metaatrr7_t:((*abc*))",
                // which is then joined into searchString according to the condition's And/Or
                // setting.
                string str = typeStr + searchStr;
                if (model.MetaConditionsEnum == EdocMetaSearchEnum.And)
                {
                    relation = "1";
                    #region and
                    // And clauses are marked with "+" and grouped: two And conditions A and B give
                    // "(+A+B)"; an And following an Or opens a new " OR (+" group, and the last
                    // condition closes with ")".
                    if (i == 0)
                    {
                        searchString = string.Format("(+{0}", str);
                    }
                    else
                    {
                        str = "+" + str;
                        if (model.MetaConditionsEnum == conditions[i - 1].MetaConditionsEnum)
                        {
                            searchString += str;
                        }
                        else
                        {
                            searchString += string.Format(" OR ({0}", str);
                        }
                    }
                    if (i == conditions.Count - 1)
                    {
                        searchString += ")";
                    }
                    #endregion
                }
                else
                {
                    #region or
                    // A first Or condition gives "(A)", a following Or appends "OR (B) ", and an
                    // Or after an And is appended and closes the open group with ")".
                    if (i == 0)
                    {
                        searchString = string.Format("({0})", str);
                    }
                    else
                    {
                        if (model.MetaConditionsEnum == conditions[i - 1].MetaConditionsEnum)
                        {
                            searchString += string.Format("OR ({0}) ", str);
                        }
                        else
                        {
                            searchString += string.Format("{0})", str);
                        }
                    }
                    #endregion
                }
                // One condition element is built per entry, whatever its type, and elements are
                // separated by "\r\n" with none after the last.
                conditionXml += GetCondition(type, model.MetaAttrId.ToString(), compare, relation, value, value2);
                // Resetting the template matters because the formatted prefix no longer contains
                // {0} and {1}; without it every later condition would reuse the first attribute's
                // field name.
                typeStr = "metaatrr{0}_{1}:";
                if (i < conditions.Count - 1)
                {
                    conditionXml += "\r\n";
                }
            }
            retVal["condition"] = conditionXml;
            retVal["searchStr"] = searchString;
            return retVal;
        }
        public static string GetCondition(string type, string id, string compare, string relation, string value1, string value2)
        {
            // Emits one condition element with the values in CDATA and the other fields as element
            // text; note that type comes before id in the parameter list but id comes first in the
            // output.
            return string.Format("<condition><id>{0}</id><type>{1}</type><compare>{2}</compare><relation>{3}</relation><value1><![CDATA[{4}]]></value1><value2><![CDATA[{5}]]></value2></condition>",
                id, type, compare, relation, value1, value2);
        }
    }
}
