/*
 * Serves log searches and log-archive settings for a web control: each method writes its outputs
 * into the result dictionary the caller passes in, and most read their inputs from the current
 * request. Several search methods build one query-string text in a StringBuilder. Each starts it
 * with a quoted time range and appends AND or NOT clauses for each filter that is set, then asks
 * the matching log provider for one page sorted in descending order. The operation-log search also
 * rewrites folder names and localizes operation types before returning. The archive methods read
 * or store a JSON config, or list or insert archive records through WebsiteUtility managers.
 */
namespace MelvoZa.Website.WebControls
{
    using MelvoZa.ESProvider.Dto;
    using MelvoZa.ESProvider.Log;
    using MelvoZa.PluginInstall;
    using MelvoZa.Website.Core.Model;
    using MelvoZa.Website.Core.Utils;
    using MelvoZa.Website.Utils;
    using Quartz;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    ///  日志操作相关
    /// </summary>
    public class LogOperationManager : RichClientControl
    {
        /// <summary>
        /// 修复排序
        /// </summary>
        /// <param name="result"></param>
        public void LoadLogOperationByCondition(Dictionary<string, object> result)
        {
            // Query-string text for the provider. Every later clause begins with " AND" or " NOT",
            // so the time-range clause must be written first for them to join onto it.
            var sb = new StringBuilder();
            var pageNum = "1";
            var pageSize = "10000";
            // Entries the caller already put in result replace the built-in paging defaults of
            // page 1 and 10000 rows.
            if (result.ContainsKey("pageNum"))
            {
                pageNum = result["pageNum"].ToString();
            }
            if (result.ContainsKey("pageSize"))
            {
                pageSize = result["pageSize"].ToString();
            }

            // The values collected above are only the fallback arguments of the request lookup.
            // int.Parse throws if the resulting text is not a whole number.
            var currentpageNum = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageNum", pageNum));
            var currentpageSize = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageSize", pageSize));

            //指定条件：时间条件
            var optTimeStartStr = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeStartStr", "");
            // An empty start becomes DateTime.MinValue, which leaves the range open at the low
            // end. Convert.ToDateTime throws on text it cannot read as a time.
            DateTime timeStart = string.IsNullOrEmpty(optTimeStartStr) ? new DateTime() : Convert.ToDateTime(optTimeStartStr);

            var optTimeEndStr = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeEndStr", "");
            // An empty end defaults to the current UTC time.
            DateTime timeEnd = string.IsNullOrEmpty(optTimeEndStr) ? DateTime.Now.ToUniversalTime() : Convert.ToDateTime(optTimeEndStr);

            // One day is added to the end, so an end given as a bare date, which parses to
            // midnight, still covers that whole day: midnight of the end date becomes midnight of
            // the following day.
            sb.AppendFormat("optTime:[\"" + timeStart.ToString("yyyy-MM-dd HH:mm:ss") + "\" TO \"" + timeEnd.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + "\"]");

            //指定条件：操作人
            var userIdArray = Convert.ToString(RequestExtend.GetUNLDAP(this.Context.Request, "userIdArray", "-1"));
            // "-1" is the fallback and adds no user filter. Any other value is appended after
            // userId: exactly as given.
            if (userIdArray != "-1")
            {
                sb.AppendFormat(" AND userId:" + userIdArray);
            }

            //指定条件：操作目的名称
            var destName = RequestExtend.GetUNLDAP(this.Context.Request, "destName", "");
            if (!string.IsNullOrEmpty(destName))
            {
                // The destination name is appended without wildcards, unlike the source name
                // below.
                sb.AppendFormat(" AND optDestName:" + destName);
            }

            //指定条件：操作来源名称
            var sourceName = RequestExtend.GetUNLDAP(this.Context.Request, "OptSourceName", "");
            if (!string.IsNullOrEmpty(sourceName))
            {
                // The source name is wrapped in * wildcards so that it can match inside a longer
                // name.
                sb.AppendFormat(" AND optSourceName:*" + sourceName + "*");
            }

            //指定条件：操作来源id
            var sourceId = RequestExtend.GetUNLDAP(this.Context.Request, "OptSourceId", "");
            if (!string.IsNullOrEmpty(sourceId))
            {
                sb.AppendFormat(" AND optSourceId:" + sourceId);
            }

            var optSourceParentName = RequestExtend.GetUNLDAP(this.Context.Request, "optSourceParentName", "");
            if (!string.IsNullOrEmpty(optSourceParentName))
            {
                sb.AppendFormat(" AND optSourceParentName:" + optSourceParentName);
            }

            //指定条件：操作类型
            var optType = RequestExtend.GetUNLDAP(this.Context.Request, "optType", "");
            if (!string.IsNullOrEmpty(optType))
            {
                // A comma list becomes an OR group, so "401,402" turns into optType:(401 OR 402).
                // A single value goes inside the parentheses unchanged.
                if (optType.Contains(','))
                {
                    optType = optType.Replace(",", " OR ");
                }
                sb.AppendFormat(" AND optType:(" + optType + ")");
            }

            //指定条件：操作范围
            var objType = RequestExtend.GetUNLDAP(this.Context.Request, "objType", "");
            // Scope "1" and scope "2" each add a fixed OR group of optType codes. "0", the empty
            // fallback and any other value add nothing. This clause is ANDed with any optType
            // filter above, so an entry must satisfy both.
            if (objType != "0")
            {
                if (objType == 1.ToString()) //文档
                {
                    // Fixed code list for the document scope, turned into an OR group the same way
                    // as the optType filter.
                    var logFile = "401,402,403,404,405,406,407,408,409,410,411,412,413,414,415,419,420,421,423,425";
                    logFile = logFile.Replace(",", " OR ");
                    sb.AppendFormat(" AND optType:(" + logFile + ")");
                }
                else if (objType == 2.ToString())
                {
                    // Fixed code list for scope 2, built into an OR group like the one above.
                    var logFolder = "601,602,603,604,605,301,303,304,305,307,308,309,310,311,313,314,315,316,317,318,320,322,323,325,327,329,330,332,335,336,338,339,342,344,345,346,347,354,377";
                    logFolder = logFolder.Replace(",", " OR ");
                    sb.AppendFormat(" AND optType:(" + logFolder + ")");
                }
            }

            //操作人
            var userRealName = RequestExtend.GetUNLDAP(this.Context.Request, "userRealName", "");
            if (!string.IsNullOrEmpty(userRealName))
            {
                sb.AppendFormat(" AND userRealName:" + userRealName);
            }

            //来自：1客户端，2浏览器
            int messageFromValue = 0;
            var messageFromString = RequestExtend.GetUNLDAP(this.Context.Request, "messageFrom", "");
            if (!string.IsNullOrEmpty(messageFromString))
            {
                messageFromValue = int.Parse(messageFromString);
            }
            // Only the value 1 selects entries whose messageFromType is 1. Empty text, 0 and every
            // other number exclude those entries instead. int.Parse throws on non-numeric text.
            if (messageFromValue == 1)
            {
                sb.AppendFormat(string.Format(" AND messageFromType:{0}", messageFromValue));
            }
            else
            {
                //默认浏览器方式
                sb.AppendFormat(string.Format(" NOT messageFromType:{0}", 1)); 
            }

            //获取语言，转换为字典
            var lang = PageHelper.GetRequestValue("lang");
            // The language falls back to zh-cn. It chooses both the resource table loaded below
            // and the conversion done after the loop.
            if (string.IsNullOrEmpty(lang))
            {
                lang = "zh-cn";
            }
            Hashtable hashtable = SR.loadresource(lang);
            Dictionary<string, string> optTypeCollection = new Dictionary<string, string>();
            foreach (var key in hashtable.Keys)
            {
                // Each resource key containing optTypeName_ is mapped by the text after its first
                // 12 characters, the length of that prefix, to its localized string. For example,
                // optTypeName_401 gives the key 401.
                if (key.ToString().IndexOf("optTypeName_") > -1)
                {
                    var typeId = key.ToString().Substring(12);
                    optTypeCollection.Add(typeId, SR.GetString(key.ToString()));
                }
            }

            //创建查询条件
            List<string> outputFields = new List<string> { "deptName", "folderPathName", "iP", "optContent", "optDestId", "optDestName", "optId", "optResult", "optSourceId", "optSourceName", "optSourceParentId", "optSourceParentName", "optTime", "optType", "orgPermCateName", "permCateName", "userId", "userRealName" };
            // The single sort entry names only a descending order and no field.
            List<Object> SortParams = new List<object>() { new { order = "desc" } };
            // totalCount is the match count across all pages, and it feeds the paging values at
            // the end.
            var logs = FileLogProvider.GetFileLogByCondition(currentpageNum, currentpageSize, sb.ToString(), outputFields, SortParams, out long totalCount);

            //构造对象
            List<MelvoZa.Log.ILogOperation> listLogOperation = new List<MelvoZa.Log.ILogOperation>();
            // A null provider result leaves the list empty, so an empty page is still returned.
            if (logs != null)
            {
                foreach (var item in logs)
                {
                    // Each provider record is copied into a LogOperation. OptTime arrives as text,
                    // and DateTime.Parse throws if it cannot be read as a time.
                    MelvoZa.Log.ILogOperation logOperationTemp = new MelvoZa.Log.LogOperation();
                    logOperationTemp.OptContent = item.OptContent;
                    logOperationTemp.OptDestId = item.OptDestId;
                    logOperationTemp.OptDestName = item.OptDestName;
                    logOperationTemp.OptId = item.OptId;
                    logOperationTemp.OptResult = item.OptResult;
                    logOperationTemp.OptSourceId = item.OptSourceId;
                    logOperationTemp.OptSourceName = item.OptSourceName;
                    logOperationTemp.OptSourceParentId = item.OptSourceParentId;
                    logOperationTemp.OptSourceParentName = item.OptSourceParentName;
                    logOperationTemp.OptTime = DateTime.Parse(item.OptTime);
                    logOperationTemp.OptType = item.OptType;
                    logOperationTemp.UserId = item.UserId;
                    logOperationTemp.UserRealName = item.UserRealName;
                    logOperationTemp.IP = item.IP;
                    logOperationTemp.PermCateName = item.PermCateName;
                    logOperationTemp.OrgPermCateName = item.OrgPermCateName;
                    logOperationTemp.FolderPathName = item.FolderPathName;
                    logOperationTemp.DeptName = item.DeptName;

                    //特殊处理
                    if (!string.IsNullOrWhiteSpace(item.OptSourceParentName) && item.OptSourceParentName.ToString().Trim() == "AttachmentRoot")
                    {
                        // When the parent is AttachmentRoot, the source name loses everything up
                        // to and including its first underscore: "abc_report.doc" becomes
                        // "report.doc". A name without an underscore stays as it is.
                        int m = item.OptSourceName.ToString().IndexOf('_');
                        if (m != -1)
                        {
                            logOperationTemp.OptSourceName = item.OptSourceName.ToString().Substring(m + 1);
                        }
                    }

                    // The parent name always passes through ReplacetopFolderName, which overwrites
                    // the plain copy made above.
                    logOperationTemp.OptSourceParentName = CommonHelper.ReplacetopFolderName(item.OptSourceParentName);

                    // When that gives nothing, the path is rebuilt from the folder whose id is
                    // OptSourceId. Any exception in these lookups is swallowed, so the page is
                    // still returned and the name stays empty.
                    if (string.IsNullOrEmpty(logOperationTemp.OptSourceParentName))
                    {
                        try
                        {
                            MelvoZa.Document.IEDoc2Folder objFolder;
                            WebsiteUtility.Instance.DocumentManagement.GetFolderById(item.OptSourceId, out objFolder);
                            if (objFolder != null)
                            {
                                string s1;
                                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(objFolder.FolderPath, out s1);
                                if (!string.IsNullOrEmpty(s1))
                                {
                                    logOperationTemp.OptSourceParentName = CommonHelper.ReplacetopFolderName(s1);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Only for optType 304 and 403 does the destination name also pass through
                    // ReplacetopFolderName. If that throws, the copied name is kept.
                    if (logOperationTemp.OptType == 304 || logOperationTemp.OptType == 403)
                    {
                        try
                        {
                            logOperationTemp.OptDestName = CommonHelper.ReplacetopFolderName(item.OptDestName);
                        }
                        catch
                        {
                        }
                    }

                    listLogOperation.Add(logOperationTemp);
                }
            }

            //语言转换
            var result2 = ConvertLogMark.ConvertLogOperationList(optTypeCollection, lang, listLogOperation);

            //设置返回值
            result["logOpteration"] = result2 == null ? new List<MelvoZa.Log.ILogOperation>() : result2;
            // The same count is written under both result and totalCount.
            result["result"] = totalCount;
            // This is ceiling division: 25 matches with a page size of 10 give (25 + 9) / 10 = 3
            // pages.
            result["pageCount"] = (totalCount + currentpageSize - 1) / currentpageSize;
            result["totalCount"] = totalCount;
            result["nResult"] = 0;
        }

        #region 日志归档计划-增删改查
        /// <summary>
        /// 获取日志归档计划
        /// </summary>
        /// <param name="result"></param>
        public void GetLogArchiveConfig(Dictionary<string, object> result)
        {
            // Reads the JSON stored under LogArchiveConfig. When nothing is stored, it returns a
            // disabled default of 180 days and cycle 1 without saving it.
            LogArchiveConfigModel config = null;
            var token = WebsiteUtility.CurrentUserToken;
            WebsiteUtility.Instance.SystemManagement.GetConfigValue(token, "LogArchiveConfig", out var strConfig);
            if (!string.IsNullOrEmpty(strConfig))
            {
                config = Newtonsoft.Json.JsonConvert.DeserializeObject<LogArchiveConfigModel>(strConfig);
            }
            else
            {
                config = new LogArchiveConfigModel()
                {
                    IsEnable = false,
                    ArchiveDays = 180,
                    ArchiveCycle = 1,
                }; 
            }

            //默认结果
            result["result"] = 0;

            //赋值
            result["config"] = config;
            // The next run time comes from the cycle of whichever config is returned, whether
            // stored or default.
            result["nextRunTime"] = WebsiteUtility.GetNextHandleTime(config.ArchiveCycle);
        }
        /// <summary>
        /// 保存日志归档计划
        /// </summary>
        /// <param name="result"></param>
        public void SaveLogArchiveConfig(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            // bool.Parse throws unless isEnable is true or false in any letter case.
            // Convert.ToInt32 turns a missing number field into 0.
            var isEnable = bool.Parse(this.Context.Request.Form["isEnable"]);
            var archiveDays = Convert.ToInt32(this.Context.Request.Form["archiveDays"]);
            var archiveCycle = Convert.ToInt32(this.Context.Request.Form["archiveCycle"]);
            // A missing or non-positive archiveDays, or a negative cycle, returns 7 and saves
            // nothing. A cycle of 0 is accepted.
            if (archiveDays <= 0 || archiveCycle < 0)
            {
                result.Add("result", 7);
                return;
            }

            // The stored config is replaced as a whole by a new JSON object built from the three
            // form values.
            string jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(new LogArchiveConfigModel
            {
                IsEnable = isEnable,
                ArchiveDays = archiveDays,
                ArchiveCycle = archiveCycle,
            });
            var dbResult = WebsiteUtility.Instance.SystemManagement.SetConfigValue(token, "LogArchiveConfig", jsonContent, true);
            // Add requires that result has no result key yet.
            result.Add("result", dbResult);
        }

        /// <summary>
        /// 获取日志归档记录
        /// </summary>
        /// <param name="result"></param>
        public void GetLogArchiveRecordList(Dictionary<string, object> result)
        {
            string fileName = this.Context.Request.Form["fileName"];
            int pageIndex = Convert.ToInt32(this.Context.Request.Form["pageIndex"]);
            int pageSize = Convert.ToInt32(this.Context.Request.Form["pageSize"]);
            // Missing or non-positive paging becomes page 1 with 10 rows. Convert.ToInt32 gives 0
            // for a missing field, and these checks catch that 0.
            if (pageIndex <= 0)
            {
                pageIndex = 1;
            }

            if (pageSize <= 0)
            {
                pageSize = 10;
            }

            int total = 0;
            List<MelvoZa.Log.ArchiveRecordModel> dbList = null;
            var dbResult = WebsiteUtility.Instance.ArchiveRecordManagement.GetArchiveRecordList(fileName, pageIndex, pageSize, out total,out dbList);
            result["result"] = dbResult;
            result["totalCount"] = total;
            // totalCount is written whatever the outcome, but data is written only when the lookup
            // returns 0.
            if (dbResult == 0)
            {
                result["data"] = dbList;
            }
        }
        /// <summary>
        /// 创建日志归档记录
        /// </summary>
        /// <param name="result"></param>
        public void CreateLogArchiveRecord(Dictionary<string, object> result)
        {
            // The token is read from the posted form, not from WebsiteUtility.CurrentUserToken.
            string token = this.Context.Request.Form["token"];
            int regionId = Convert.ToInt32(this.Context.Request.Form["regionId"]);
            int storageId = Convert.ToInt32(this.Context.Request.Form["storageId"]);
            string fileName = this.Context.Request.Form["fileName"];
            string fileKey = this.Context.Request.Form["fileKey"];

            var model = new MelvoZa.Log.ArchiveRecordModel()
            {
                RegionId = regionId,
                StorageId = storageId,
                FileName = fileName,
                FileKey = fileKey
            };
            // The insert's return code is passed straight back. As in SaveLogArchiveConfig, Add
            // requires that result has no result key yet.
            var dbResult = WebsiteUtility.Instance.ArchiveRecordManagement.Insert(token, model);
            result.Add("result", dbResult);
        }
        #endregion
        /// <summary>
        /// 修复排序/点击排序之后的结果是正常的
        /// </summary>
        /// <param name="result"></param>
        public void GetSignInLog(Dictionary<string, object> result)
        {
            var sb = new StringBuilder();
            var currentpageSize = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageNum", "1"));
            var currentpageNum = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageSize", "10000"));

            //指定条件：时间条件
            var optTimeStart = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeStart", "");
            // An empty start or end becomes DateTime.MinValue. Unlike the operation-log search, no
            // day is added to the end here.
            DateTime timeStart = string.IsNullOrEmpty(optTimeStart) ? new DateTime() : Convert.ToDateTime(optTimeStart);

            var optTimeEnd = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeEnd", "");
            DateTime timeEnd = string.IsNullOrEmpty(optTimeEnd) ? new DateTime() : Convert.ToDateTime(optTimeEnd);

            sb.AppendFormat("signInTime:[\"" + timeStart.ToString("yyyy-MM-dd HH:mm:ss") + "\" TO \"" + timeEnd.ToString("yyyy-MM-dd HH:mm:ss") + "\"]");

            //登录名
            var userAccount = RequestExtend.GetUNLDAP(this.Context.Request, "userAccount", "");
            if (!string.IsNullOrEmpty(userAccount))
            {
                // Comma-separated accounts become an OR group: "a,b" gives account:(a OR b).
                if (userAccount.Contains(','))
                {
                    userAccount = userAccount.Replace(",", " OR ");
                }
                sb.AppendFormat(" AND account:(" + userAccount + ")");
            }

            //客户端类型：10=任意
            var optType = RequestExtend.GetUNLDAP(this.Context.Request, "optType", "");
            // "10" and "-1" both mean any client type and add no clause. Any other value is
            // appended after clientType: as given.
            if (optType != "10" && optType != "-1")
            {
                sb.AppendFormat(" AND clientType:" + optType);
            }

            //指定条件：登录结果
            var optSignResult = RequestExtend.GetUNLDAP(this.Context.Request, "optSignResult", "");
            if (!string.IsNullOrEmpty(optSignResult))
            {
                if (optSignResult.Contains(','))
                {
                    optSignResult = optSignResult.Replace(",", " OR ");
                }
                sb.AppendFormat(" AND result:(" + optSignResult + ")");
            }

            // An empty field list is passed, unlike the operation-log search, which names its
            // output fields.
            List<string> outputFields = new List<string>();
            List<object> SortParams = new List<object>() { new { order = "desc" } };
            var logs = SignLogProvider.GetSignLogByCondition(currentpageSize, currentpageNum, sb.ToString(), outputFields, SortParams, out long totalCount);
            if (logs != null)
            {
                foreach (var item in logs)
                {
                    // Where a user name exists, the account shown becomes the name followed by the
                    // account in parentheses, for example Name(acct). The records are changed in
                    // place.
                    if (!string.IsNullOrEmpty(item.UserName))
                    {
                        item.Account = item.UserName + "(" + item.Account + ")";
                    }
                }
            }
            // A null provider result is returned as an empty list. nResult is always 0 here.
            result["logOpteration"] = logs == null ? new List<SignLogDto>() : logs; //默认的值
            result["nResult"] = 0;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// 获取文档操作日志，保留原有的函数接口
        /// </summary>
        protected void GetDocOperationLogs(Dictionary<string, object> result)
        {
            // 参数处理
            if (!int.TryParse(this.Context.Request.Form["entryType"], out int nEntryType))
            {
                // A missing or non-numeric entryType or entryId ends the call with result 7 before
                // any login or permission check.
                result["result"] = 7;
                return;
            }

            if (!int.TryParse(this.Context.Request.Form["entryId"], out int nEntryId))
            {
                result["result"] = 7;
                return;
            }

            // Login and permission failures are reported under nResult, while parameter and query
            // failures use result.
            if (WebsiteUtility.CurrentUserInfo == null)
            {
                result["nResult"] = 4;//用户未登陆
                return;
            }
            var token = WebsiteUtility.CurrentUserToken;

            // 权限检查
            if (WebsiteUtility.CurrentUserInfo.Role != MelvoZa.Dto.Org.UserRole.SystemAdministrator) // 不是管理员
            {
                // Non-administrators need the 0x20000 bit set in their permissions on the entry.
                // Every entry type other than Folder is checked as a file.
                int permissions = 0;
                if (nEntryType == (int)EntryType.Folder)
                {
                    WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, nEntryId, out permissions);
                }
                else
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(token, nEntryId, out permissions);
                }

                if ((permissions & 0x20000) != 0x20000)
                {
                    result["nResult"] = 5;//权限无效[操作权限无效操作未完成]
                    return;
                }
            }


            int pageNum;
            // Unparsable paging falls back to page 1 with 10 rows.
            if (!int.TryParse(this.Context.Request.Form["pageNum"], out pageNum))
            {
                pageNum = 1;
            }

            int pageSize;
            if (!int.TryParse(this.Context.Request.Form["pageSize"], out pageSize))
            {
                pageSize = 10;
            }

            // 公共操作日志查询
            int nResult = 0;
            // pageSize is passed both by value and by ref, so the pageSize written to result is
            // whatever value the call leaves in it.
            nResult = WebsiteUtility.Instance.LogManagement.GetDocOperationLogs(WebsiteUtility.CurrentUserToken, nEntryType, nEntryId, pageNum, pageSize, ref pageSize, out int totalCount, out List<MelvoZa.Log.ILogOperation> logs);
            // A nonzero code is returned alone, with no logs or paging keys.
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }

            result["logs"] = logs;
            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["totalCount"] = totalCount;
            result["result"] = nResult;
        }

        /// <summary>
        /// 获取操作日志类型
        /// </summary>
        /// <param name="result"></param>
        public void GetOptLogType(Dictionary<string, object> result)
        {
            // The language comes straight from the form, with no default applied here.
            Hashtable hashtable = SR.loadresource(this.Context.Request.Form["lang"]);
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (var key in hashtable.Keys)
            {
                if (key.ToString().IndexOf("optTypeName_") > -1)
                {
                    // This uses the same prefix filter as the operation-log search. A null
                    // resource value falls back to the full key text, so optTypeName_401 would
                    // show as itself.
                    var typeId = key.ToString().Substring(12);
                    string displayName = (string)hashtable[key] ?? key.ToString();
                    list.Add(new KeyValuePair<string, string>(typeId, displayName));
                }
            }
            // Pairs of type id and display name, listed in the Hashtable's enumeration order,
            // which is unspecified.
            result["optType"] = list;
        }

        /// <summary>
        /// 获取描述日志
        /// </summary>
        protected void GetOptDescLogs(Dictionary<string, object> result)
        {
            // The form values go to GetOptDescLogs as read. A missing pageNum or pageSize becomes
            // 0 through Convert.ToInt32, and the text filters may be null.
            int pageNum = Convert.ToInt32(this.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(this.Context.Request.Form["pageSize"]);
            string userRealNames = this.Context.Request.Form["userRealNames"];
            string fileName = this.Context.Request.Form["fileName"];
            string optTypes = this.Context.Request.Form["optTypes"];
            int dbResult = WebsiteUtility.Instance.LogManagement.GetOptDescLogs(WebsiteUtility.CurrentUserToken, pageNum, pageSize, userRealNames, fileName, optTypes, out int totalCount, out List<MelvoZa.Log.ILogOptDesc> listLogOptDesc);
            // All three keys are written even when dbResult is nonzero.
            result["result"] = dbResult;
            result["totalCount"] = totalCount;
            result["listLogOptDesc"] = listLogOptDesc;
        }

        /// <summary>
        /// 得到机构内部日志信息
        /// </summary>
        public void GetOptLogInOrg(Dictionary<string, object> result)
        {
            var sb = new StringBuilder();
            var currentpageSize = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageNum", "1"));
            var currentpageNum = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageSize", "10000"));

            //指定条件：时间条件
            var optTimeStart = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeStart", "");
            // An empty start or end becomes DateTime.MinValue. A day is added to the end, as in
            // the operation-log search.
            DateTime timeStart = string.IsNullOrEmpty(optTimeStart) ? new DateTime() : Convert.ToDateTime(optTimeStart);

            var optTimeEnd = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeEnd", "");
            DateTime timeEnd = string.IsNullOrEmpty(optTimeEnd) ? new DateTime() : Convert.ToDateTime(optTimeEnd);

            sb.AppendFormat("operationTime:[\"" + timeStart.ToString("yyyy-MM-dd HH:mm:ss") + "\" TO \"" + timeEnd.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + "\"]");

            //登录名
            var operatorName = RequestExtend.GetUNLDAP(this.Context.Request, "OperatorName", " ");
            // The fallback is a single space, which IsNullOrWhiteSpace treats as absent, so no
            // operatorName clause is added when the field is missing.
            if (!string.IsNullOrWhiteSpace(operatorName))
            {
                sb.AppendFormat(" AND operatorName:" + operatorName);
            }

            //操作类型
            var optSignResult = RequestExtend.GetUNLDAP(this.Context.Request, "optSignResult", "");
            // This value filters operationType, with commas turned into an OR group.
            if (!string.IsNullOrWhiteSpace(optSignResult))
            {
                if (optSignResult.Contains(','))
                {
                    optSignResult = optSignResult.Replace(",", " OR ");
                }
                sb.AppendFormat(" AND operationType:(" + optSignResult + ")");
            }

            //登录名
            var userRealName = RequestExtend.GetUNLDAP(this.Context.Request, "userRealName", "");
            if (!string.IsNullOrWhiteSpace(userRealName))
            {
                sb.AppendFormat(" AND userRealName:" + userRealName);
            }

            List<string> outputFields = new List<string>();
            List<object> SortParams = new List<object>() { new { order = "desc" } };
            var logs = OrgLogProvider.GetOrgLogByCondition(currentpageSize, currentpageNum, sb.ToString(), outputFields, SortParams, out long totalCout);
            if (logs != null)
            {
                foreach (var item in logs)
                {
                    // Records that have an account show OperatorName(Account). All other records
                    // keep the bare operator name.
                    if (!string.IsNullOrEmpty(item.Account))
                    {
                        item.OperatorName = item.OperatorName + "(" + item.Account + ")";
                    }
                }
            }
            result["logs"] = logs == null ? new List<OrgLogDto>() : logs; //默认的值
            // Each key echoes the request value of the same name.
            result["pageNum"] = currentpageSize;
            result["pageSize"] = currentpageNum;
            result["totalCount"] = totalCout;
            // result is 1 when the provider returned a list and 0 when it returned null. nResult
            // is always 0.
            result["result"] = logs == null ? 0 : 1;
            result["nResult"] = 0;
        }

        /// <summary>
        /// 获取客户端插件下载记录
        /// </summary>
        public void GetInstallLogs(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;

            // 参数获取
            int pageNum = int.Parse(RequestExtend.Get(this.Context.Request, "pageNum", "1"));
            // Reads the request through RequestExtend.Get rather than GetUNLDAP. pageNum defaults
            // to 1 and pageSize to 10000.
            int pageSize = int.Parse(RequestExtend.Get(this.Context.Request, "pageSize", "10000"));
            int state = -1;

            string optTimeStart = RequestExtend.Get(this.Context.Request, "optTimeStart");
            // An empty start or end becomes DateTime.MinValue.
            DateTime timeStart = string.IsNullOrEmpty(optTimeStart) ? new DateTime() : Convert.ToDateTime(optTimeStart);

            string optTimeEnd = RequestExtend.Get(this.Context.Request, "optTimeEnd");
            DateTime timeEnd = string.IsNullOrEmpty(optTimeEnd) ? new DateTime() : Convert.ToDateTime(optTimeEnd);

            string installAddress = RequestExtend.Get(this.Context.Request, "installAddress");
            string targetVersion = RequestExtend.Get(this.Context.Request, "targetVersion");
            string pluginType = RequestExtend.Get(this.Context.Request, "pluginType");
            string statu = RequestExtend.Get(this.Context.Request, "statu");

            string[] pluginTypeArr = null;
            string[] statuArr = null;
            // Comma lists are split into arrays. An empty value leaves the array null.
            if (!string.IsNullOrEmpty(pluginType))
            {
                pluginTypeArr = pluginType.Split(',');
            }
            if (!string.IsNullOrEmpty(statu))
            {
                statuArr = statu.Split(',');
            }

            // 客户端插件操作日志查询
            IList<PluginInstallLog> logs;
            // state starts at -1 but is overwritten by the out argument, and it is returned below
            // as totalCount.
            int nResult = WebsiteUtility.Instance.PluginInstallLogManagement.GetEntitiesInPages(pageNum, pageSize, installAddress, targetVersion,
                pluginTypeArr, statuArr, timeStart, timeEnd, null, out state, out logs);

            // The log list is stored even when nResult is nonzero. nResult itself is always 0.
            result["logs"] = logs;
            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["totalCount"] = state;
            result["result"] = nResult;
            result["nResult"] = 0;
        }
        /// <summary>
        /// 修复排序
        /// </summary>
        /// <param name="result"></param>
        public void GetEmailLog(Dictionary<string, object> result)
        {
            var sb = new StringBuilder();
            var currentpageNum = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageNum", "1"));
            var currentpageSize = int.Parse(RequestExtend.GetUNLDAP(this.Context.Request, "pageSize", "10000"));

            //指定条件：时间条件
            var optTimeStart = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeStart", "");
            // An empty start or end becomes DateTime.MinValue. The end is used as given, without
            // an added day.
            DateTime timeStart = string.IsNullOrEmpty(optTimeStart) ? new DateTime() : Convert.ToDateTime(optTimeStart);

            var optTimeEnd = RequestExtend.GetUNLDAP(this.Context.Request, "optTimeEnd", "");
            DateTime timeEnd = string.IsNullOrEmpty(optTimeEnd) ? new DateTime() : Convert.ToDateTime(optTimeEnd);

            sb.AppendFormat("sendTime:[\"" + timeStart.ToString("yyyy-MM-dd HH:mm:ss") + "\" TO \"" + timeEnd.ToString("yyyy-MM-dd HH:mm:ss") + "\"]");

            //接收人
            var receiver = RequestExtend.GetUNLDAP(this.Context.Request, "receiver", "");
            if (!string.IsNullOrEmpty(receiver))
            {
                // Comma-separated receivers become an OR group on receiver.
                if (receiver.Contains(','))
                {
                    receiver = receiver.Replace(",", " OR ");
                }
                sb.AppendFormat(" AND receiver:(" + receiver + ")");
            }

            //邮件标题
            var title = RequestExtend.GetUNLDAP(this.Context.Request, "title", "");
            if (!string.IsNullOrEmpty(title))
            {
                // The title text is appended as given, with no wildcards or quotes.
                sb.AppendFormat(" AND emailTitle:" + title);
            }

            //指定条件：发送状态
            var optSignResult = RequestExtend.GetUNLDAP(this.Context.Request, "optSignResult", "");
            // Comma-separated send states become an OR group on sendState.
            if (!string.IsNullOrEmpty(optSignResult))
            {
                if (optSignResult.Contains(','))
                {
                    optSignResult = optSignResult.Replace(",", " OR ");
                }
                sb.AppendFormat(" AND sendState:(" + optSignResult + ")");
            }
            
            List<string> outputFields = new List<string>();
            List<object> SortParams = new List<object>() { new { order = "desc" } };
            var logs = EmailLogProvider.GetEmailLogByCondition(currentpageNum, currentpageSize, sb.ToString(), outputFields, SortParams, out long totalCount);
            if (logs != null)
            {
                foreach (var item in logs)
                {
                    // Empty JsonContent is replaced with a JSON object holding an empty exMsg, so
                    // every returned record carries readable JSON.
                    if (string.IsNullOrEmpty(item.JsonContent))
                    {
                        item.JsonContent = "{\"exMsg\":\"\"}";
                    }
                }
            }
            // A null provider result is returned as an empty list. nResult is always 0.
            result["logOpteration"] = logs == null ? new List<EmailLogDto>() : logs; //默认的值
            result["nResult"] = 0;
            result["totalCount"] = totalCount;
        }
    }
}
