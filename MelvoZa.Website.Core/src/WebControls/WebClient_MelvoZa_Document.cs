/*
 * Serves form-posted requests for a web client control covering documents, permissions, security
 * strategies, process strategies and folder configuration. Most handlers read their inputs from
 * Context.Request.Form, call a WebsiteUtility.Instance management service with a token, and write
 * their outputs into the caller's result dictionary. The code treats a returned code of 0 as
 * success, and usually copies that code into result["result"]. Folders, permission entries,
 * templates and strategies are flattened into Dictionary<string, object> records for the front
 * end. GetPermDictList, GetFilePermDictList, GetTemplatePermissionDic and GetFolderDict do that
 * flattening, so the handlers only choose which records to return.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;

using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.ESProvider.Report;
using MelvoZa.Package.Log;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Security;
using MelvoZa.Team;
using MelvoZa.WorkFlow;
using MelvoZa.Dto.Org;

#endregion

namespace MelvoZa.Website.WebControls
{
	/// <summary>
	/// 客户端控件
	/// </summary>
	public partial class WebClient
	{
        #region 文档管理
        /// <summary>
        /// 获取当前用户拥有的创建列表
        /// </summary>
        protected void GetCreateFiles(Dictionary<string, object> result)
        {
            // A missing pageNum or pageSize field casts to a null string, and Convert.ToInt32
            // turns null into 0 rather than throwing. Non-numeric text throws a FormatException.
            var pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            var pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            var fileName = (string)Context.Request.Form["fileName"];

            var areatimeStr = (string)Context.Request.Form["startTime"];
            var endtimeStr = (string)Context.Request.Form["endTime"];
            // The defaults give an unbounded date range from the earliest to the latest date. An
            // empty string leaves a bound at its default, and any other text is parsed as a date.
            var startTime = DateTime.MinValue.Date;
            var endTime = DateTime.MaxValue.Date;
            if (areatimeStr != "")
            {
                startTime = Convert.ToDateTime(areatimeStr);
            }
            if (endtimeStr != "")
            {
                endTime = Convert.ToDateTime(endtimeStr);
            }
            int totalCount;
            List<IEDoc2File> files;
            List<IEDoc2Folder> folders;

            // Paging, the name filter and the date range are passed through, and three values come
            // back through out parameters: the total count and the two page lists.
            WebsiteUtility.Instance.DocumentManagement.GetAllOwnerCreateItems(GetTokenByCondition(), pageNum,
                                                                              pageSize, fileName, startTime, endTime,
                                                                              out totalCount, out files, out folders);

            var fileDictList = new List<Dictionary<string, object>>();
            var folderDictList = new List<Dictionary<string, object>>();

            // Either list can come back null. The null checks then leave an empty list in result
            // instead of failing.
            if (files != null)
                foreach (var file in files)
                {
                    // GetTokenByCondition is called again for every file and folder instead of
                    // being reused from the lookup call.
                    fileDictList.Add(GetFileDict(file, GetTokenByCondition()));
                }

            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    folderDictList.Add(GetFolderDict(folder, GetTokenByCondition()));
                }
            }
            // The front end reads three keys: "folders", "files" and "totalCount". totalCount is
            // the count the service reported, not the length of these lists.
            result["folders"] = folderDictList;
            result["files"] = fileDictList;
            result["totalCount"] = totalCount;
        }
        /// <summary>
        /// 获取当前用户拥有的创建列表(排序)
        /// </summary>
        protected void GetCreateFilesSort(Dictionary<string, object> result)
        {
            // The handler works like GetCreateFiles but also forwards a sort field and direction
            // to the sorting overload of GetAllOwnerCreateItems.
            var sortField = (string)Context.Request.Form["sortField"];
            // Convert.ToBoolean accepts "true" or "false" in any letter case. A missing field
            // gives false, and any other text throws a FormatException.
            var sortDesc = Convert.ToBoolean((string)Context.Request.Form["sortDesc"]);
            var pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            var pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            var fileName = (string)Context.Request.Form["fileName"];

            var areatimeStr = (string)Context.Request.Form["startTime"];
            var endtimeStr = (string)Context.Request.Form["endTime"];

            var startTime = DateTime.MinValue.Date;
            var endTime = DateTime.MaxValue.Date;
            if (areatimeStr != "")
            {
                startTime = Convert.ToDateTime(areatimeStr);
            }
            if (endtimeStr != "")
            {
                endTime = Convert.ToDateTime(endtimeStr);
            }

            int totalCount;
            List<IEDoc2File> files;
            List<IEDoc2Folder> folders;

            // The call differs from the one in GetCreateFiles only by sortField and sortDesc,
            // which are placed before the out parameters.
            WebsiteUtility.Instance.DocumentManagement.GetAllOwnerCreateItems(
                GetTokenByCondition(), pageNum, pageSize, fileName, startTime, endTime, sortField, sortDesc,
                out totalCount, out files, out folders
            );

            var fileDictList = new List<Dictionary<string, object>>();
            var folderDictList = new List<Dictionary<string, object>>();

            if (files != null)
                foreach (var file in files)
                {
                    fileDictList.Add(GetFileDict(file, GetTokenByCondition()));
                }

            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    folderDictList.Add(GetFolderDict(folder, GetTokenByCondition()));
                }
            }

            result["folders"] = folderDictList;
            result["files"] = fileDictList;
            result["totalCount"] = totalCount;
        }


        /// <summary>
        /// 获取文件的mime类型
        /// </summary>
        public string GetContentType(string ext)
        {
            return "application/x-msdownload";
        }
        #endregion

        #region 统计报表
        /// <summary>
        /// 操作统计报表单用户
        /// </summary>
        public void GetAllRptUserOperationCount(Dictionary<string, object> result)
        {
            try
            {
                // When the request has form content, every parameter comes from the form.
                // Otherwise the same keys are read from the result dictionary itself, so the
                // caller can pre-fill result as the input.
                var pageNum = Convert.ToInt32(Context.Request.HasFormContentType ? Context.Request.Form["pageNum"].ToString() : result["pageNum"]);
                var pageSize = Convert.ToInt32(Context.Request.HasFormContentType ? Context.Request.Form["pageSize"].ToString() : result["pageSize"]);
                var sortField = Convert.ToString(Context.Request.HasFormContentType ? Context.Request.Form["sortField"].ToString() : result["sortField"]);
                // The misspelled client value "subscripionCount" is rewritten to
                // "subscriptionCount" before the sort field reaches the provider. Every other
                // value is passed through unchanged.
                if (sortField == "subscripionCount")
                {
                    sortField = "subscriptionCount";
                }
                var sortDesc = Convert.ToBoolean(Context.Request.HasFormContentType ? Context.Request.Form["sortDesc"].ToString() : result["sortDesc"]);
                int userId;
                // If userIdArray is empty or not a single integer, userId becomes -1. For example,
                // "12" gives 12, while "12,15" fails to parse and gives -1. deptId below follows
                // the same rule.
                if (!int.TryParse(Convert.ToString(Context.Request.HasFormContentType ? Context.Request.Form["userIdArray"].ToString() : result["userIdArray"]), out userId))
                {
                    userId = -1;
                }
                int deptId ;
                if (!int.TryParse(Convert.ToString(Context.Request.HasFormContentType ? Context.Request.Form["deptId"].ToString() : result["deptId"]), out deptId))
                {
                    deptId = -1;
                }
                // The begin and end times have no fallback. An empty or malformed value throws,
                // and the catch block below handles it.
                var beginTime = Convert.ToDateTime(Context.Request.HasFormContentType ? Context.Request.Form["beginTime"].ToString() : result["beginTime"]);
                var endTime = Convert.ToDateTime(Context.Request.HasFormContentType ? Context.Request.Form["endTime"].ToString() : result["endTime"]);

                // A date-only end value parses to midnight. Adding one day moves the bound to the
                // following midnight, so records from later in the chosen final day can still fall
                // inside the range.
                endTime = endTime.AddDays(1);

                // The provider returns a tuple: Item1 holds the page of rows and Item2 holds the
                // total count.
                var AllRptUserOperation = UserOperationAnalyzeProvider.GetUserOperationAnalyzeByCondition(pageNum, pageSize, sortField, sortDesc, userId, deptId, beginTime, endTime);
                result["rptUserOperationCount"] = AllRptUserOperation.Item1;
                result["totalCount"] =  AllRptUserOperation.Item2;
                result["nResult"] = 0;
                // A zero total also adds a localized message under "IsCountZeroMessage" for the
                // front end to show.
                if (AllRptUserOperation.Item2 == 0)
                {
                    result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
                }
            }
            catch (Exception exception)
            {
                // After an exception, the error is only logged. result then holds no "nResult"
                // key, or it holds whatever was written before the failure point.
                LogManager.Error("GetAllRptUserOperationCount", exception.ToString());
            }
        }
        #endregion

        #region 文件夹

        /// <summary>
        /// 加载文件夹子节点
        /// </summary>
        protected void LoadFolderChildrenByUserId(Dictionary<string, object> result)
        {
            int folderId;
            // If folderId or userId is missing or not an integer, the handler returns without
            // writing anything to result.
            if (!int.TryParse(Context.Request.Form["folderId"], out folderId)) return;
            int userId;
            if (!int.TryParse(Context.Request.Form["userId"], out userId)) return;

            var token = GetTokenByCondition();
            List<IEDoc2Folder> folders;
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetChildFolderListByUserId(token, folderId, userId, out folders);
            // A non-zero code is returned alone, without a "folders" key. The folder list is read
            // only when the code is 0.
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }

            var folderDictList = new List<Dictionary<string, object>>();
            foreach (var folder in folders)
            {
                // The token fetched once above is reused for every child folder's record.
                folderDictList.Add(GetFolderDict(folder, token));
            }
            result["folders"] = folderDictList;
            result["result"] = nResult;
        }
        #endregion

        #region 权限控制

        /// <summary>
        /// 获取“文件夹”的“全部权限”：该文件夹父节点传递的权限+该文件夹自身的权限
        /// </summary>
        protected void GetAllFolderPermission(Dictionary<string, object> result)
        {
            // The folder id is converted with Convert.ToInt32, so a missing field becomes 0 and
            // non-numeric text throws.
            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            var eachPermDictList = new List<Dictionary<string, object>>();//权限列表
            Dictionary<string, object> eachPermDict;
            List<IDocPermissionEntry> permList;

            //获取指定文件夹的全部权限
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetAllUserPermissionInFolder(GetTokenByCondition(), folderId, out permList);
            // Only a 0 code fills "permissions". Any other code is returned alone under "result",
            // and the permission list is not read.
            if (nResult == 0)
            {
                //有权限
                foreach (var eachPerm in permList)
                {
                    eachPermDict = GetPermDictList(eachPerm);
                    eachPermDictList.Add(eachPermDict);
                }
                result["permissions"] = eachPermDictList;
                result["result"] = nResult;
                return;
            }

            //没有权限，返回
            result["result"] = nResult;
            return;            
        }

        /// <summary>
        /// 生成每条权限配置
        /// </summary>
        private Dictionary<string, object> GetPermDictList(IDocPermissionEntry eachPerm)
        {
            // The method flattens one permission entry into the record the folder-permission view
            // reads. Each current value appears next to its "orig" counterpart, so the front end
            // can compare the two.
            var eachPermDict = new Dictionary<string, object>();                                                    
            eachPermDict["entryId"] = eachPerm.EntryId;
            // memberType is written as the constant 1 for every entry, whatever the entry's member
            // is.
            eachPermDict["memberType"] = 1;//记录成员类型(了解)
            eachPermDict["memberId"] = eachPerm.MemberId; 
            eachPermDict["memberName"] = eachPerm.MemberName; 
            eachPermDict["perm"] = eachPerm.Permission; 
            // parentId and parentName are always 0 and an empty string here. They are not taken
            // from the entry.
            var parentId = 0;
            var parentName = "";
            eachPermDict["parentId"] = parentId;
            eachPermDict["parentName"] = parentName;
            eachPermDict["origPerm"] = eachPerm.OriginalPermission; 
            eachPermDict["permFolders"] = eachPerm.PermFolders; 
            eachPermDict["origPermFolders"] = eachPerm.OriginalPermFolders; 
            eachPermDict["permFiles"] = eachPerm.PermFiles; 
            eachPermDict["origPermFiles"] = eachPerm.OriginalPermFiles; 
            eachPermDict["permFileVers"] = eachPerm.PermFileVers; 
            eachPermDict["origPermFileVers"] = eachPerm.OriginalPermFileVers; 
            eachPermDict["permFileAttachs"] = eachPerm.PermFileAttachs; 
            eachPermDict["origPermFileAttachs"] = eachPerm.OriginalPermFileAttachs; 
            eachPermDict["permCateId"] = eachPerm.PermCateId;
            eachPermDict["origPermCateId"] = eachPerm.OriginalPermCateId;
            // The state is stored as its integer value, not as the enum name.
            eachPermDict["state"] = (int)eachPerm.State; 

            //记录权限起始时间
            var startTime = eachPerm.StartTime;
            // DateTime.MinValue.Date is DateTime.MinValue itself, so only an exact minimum value
            // is mapped to null. Any other value, including a time on the first day, is passed
            // through. The three checks below follow the same rule.
            if (startTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["startTime"] = null;
            }
            else
            {
                eachPermDict["startTime"] = startTime;
            }
            //原本起始时间
            var origStartTime = eachPerm.OriginalStartTime;
            if (origStartTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["origStartTime"] = null;
            }
            else
            {
                eachPermDict["origStartTime"] = origStartTime;
            }

            //记录权限截止时间
            var expiredTime = eachPerm.ExpiredTime;
            if (expiredTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["expiredTime"] = null;
            }
            else
            {
                eachPermDict["expiredTime"] = expiredTime;
            }

            //原本截止时间
            var origExpiredTime = eachPerm.OriginalExpiredTime;
            if (origExpiredTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["origExpiredTime"] = null;
            }
            else
            {
                eachPermDict["origExpiredTime"] = origExpiredTime;
            }        
            return eachPermDict;
        }

        /// <summary>
        /// 获取“文件”的“全部权限”：该文件所在的父结点传递的权限+该文件自身的权限
        /// </summary>
        protected void GetAllFilePermission(Dictionary<string, object> result)
        {
            // A missing fileId field becomes 0, and non-numeric text throws.
            var fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            var eachPermDictList = new List<Dictionary<string, object>>();//权限列表
            Dictionary<string, object> eachPermDict;
            List<IDocPermissionEntry> permList;

            //获取指定文件的全部权限
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetAllUserPermissionInFile(GetTokenByCondition(), fileId, out permList);
            // On success the list goes under "filepermissions", not the "permissions" key used for
            // folders, so the two views read different keys.
            if (nResult == 0)
            {
                //有权限
                foreach (var eachPerm in permList)
                {
                    eachPermDict = GetFilePermDictList(eachPerm);
                    eachPermDictList.Add(eachPermDict);
                }
                result["filepermissions"] = eachPermDictList;
                result["result"] = nResult;
                return;
            }            

            //没有权限，返回
            result["result"] = nResult;
            return;      
        }

        /// <summary>
        /// 生成每条权限配置
        /// </summary>
        private Dictionary<string, object> GetFilePermDictList(IDocPermissionEntry eachPerm)
        {
            // This file variant carries fewer fields than GetPermDictList. It has no permFolders
            // or permFiles pairs. It also has no original counterparts for permFileVers and
            // permCateId's siblings except origPermFileAttachs and origPermCateId.
            var eachPermDict = new Dictionary<string, object>();                                                    
            eachPermDict["entryId"] = eachPerm.EntryId;
            eachPermDict["memberType"] = 1;//记录成员类型(了解)
            eachPermDict["memberId"] = eachPerm.MemberId; 
            eachPermDict["memberName"] = eachPerm.MemberName; 
            eachPermDict["perm"] = eachPerm.Permission; 
            eachPermDict["permFileVers"] = eachPerm.PermFileVers; 
            eachPermDict["permFileAttachs"] = eachPerm.PermFileAttachs; 
            eachPermDict["permCateId"] = eachPerm.PermCateId;
            var parentId = 0;
            var parentName = "";
            eachPermDict["parentId"] = parentId;
            eachPermDict["parentName"] = parentName;
            eachPermDict["origPerm"] = eachPerm.OriginalPermission; 
            eachPermDict["origPermFileAttachs"] = eachPerm.OriginalPermFileAttachs; 
            eachPermDict["origPermCateId"] = eachPerm.OriginalPermCateId;
            // The date handling below repeats the rule in GetPermDictList: an exact
            // DateTime.MinValue becomes null and every other value is kept.
            eachPermDict["state"] = (int)eachPerm.State; 

            //记录权限起始时间
            var startTime = eachPerm.StartTime;
            if (startTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["startTime"] = null;
            }
            else
            {
                eachPermDict["startTime"] = startTime;
            }
            //原本起始时间
            var origStartTime = eachPerm.OriginalStartTime;
            if (origStartTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["origStartTime"] = null;
            }
            else
            {
                eachPermDict["origStartTime"] = origStartTime;
            }

            //记录权限截止时间
            var expiredTime = eachPerm.ExpiredTime;
            if (expiredTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["expiredTime"] = null;
            }
            else
            {
                eachPermDict["expiredTime"] = expiredTime;
            }

            //原本截止时间
            var origExpiredTime = eachPerm.OriginalExpiredTime;
            if (origExpiredTime == DateTime.MinValue.Date)
            {
                //空的时间值，转换成null，否则前端JS的时间转换会出问题
                eachPermDict["origExpiredTime"] = null;
            }
            else
            {
                eachPermDict["origExpiredTime"] = origExpiredTime;
            }        
            return eachPermDict;
        }
        #endregion

        #region 三员
        /// <summary>
        /// 获取文件夹操作安全策略
        /// </summary>
        protected void GetFolderSecurityStrategy(Dictionary<string, object> result)
        {
            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            FolderSecurityStrategy stg;

            var nResult = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(
                GetTokenByCondition(), folderId, out stg
            );

            // The strategy object itself is stored in result only on success. Otherwise only the
            // code is returned.
            if (nResult == 0)
            {
                result["result"] = nResult;
                result["folderSecurityStrategy"] = stg;
                return;
            }
            result["result"] = nResult;

        }
        /// <summary>
        /// 设置文件夹操作安全策略
        /// </summary>
        protected void SetFolderSecurityStrategy(Dictionary<string, object> result)
        {
            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            var encryptSvrFile= Convert.ToBoolean((string)Context.Request.Form["encryptSvrFile"]);
            var enabled = Convert.ToBoolean((string)Context.Request.Form["enabled"]);
            var mustOnline = Convert.ToBoolean((string)Context.Request.Form["mustOnline"]);
            var startTime = (string)Context.Request.Form["startTime"];
            var expiredTime = (string)Context.Request.Form["expiredTime"];
            // validateType is cast straight to the ValidateType enum without a range check, so any
            // integer the client sends is kept as it is.
            var validateType = Convert.ToInt32((string)Context.Request.Form["validateType"]);
            var ipRange = (string)Context.Request.Form["ipRange"];
            var macAddress = (string)Context.Request.Form["macAddress"];
            var ciphertextOutwardPolicy = Convert.ToInt32((string)Context.Request.Form["ciphertextOutwardPolicy"]);

            var stg = new FolderSecurityStrategy();
            stg.EncryptSvrFile = encryptSvrFile;
            stg.Enabled = enabled;
            stg.MustOnline = mustOnline;
            stg.CiphertextOutwardPolicy = ciphertextOutwardPolicy;
            // An empty startTime or expiredTime leaves that property at whatever value new
            // FolderSecurityStrategy() gives it.
            if (startTime!= "")
                stg.StartTime = Convert.ToDateTime(startTime);
            if (expiredTime != "")
                stg.ExpiredTime = Convert.ToDateTime(expiredTime);
            stg.ValidateType = (ValidateType)validateType;
            stg.IpRange = ipRange;
            stg.MacAddress = macAddress;

            //设置安全策略
            var nResult = WebsiteUtility.Instance.SecurityManagement.SetFolderSecurityStrategy(
                GetTokenByCondition(), folderId, stg
            );
            // When mustOnline is false, a process strategy is also written for the folder with
            // entry type 1 and a null address. That call's code replaces the security call's code,
            // so result then reports only the process call.
            if (mustOnline == false)
            {
                // procType goes through Convert.ToInt32, so a missing field becomes 0 and
                // non-numeric text throws.
                var procId = (string)Context.Request.Form["procId"];
                var procType = (string)Context.Request.Form["procType"];
                nResult = WebsiteUtility.Instance.WorkFlowManagement.SetProcessStrategy(GetTokenByCondition(), folderId,
                                                                                        1, enabled,
                                                                                        Convert.ToInt32(procType),
                                                                                        procId, null);
            }
            result["result"] = nResult;
        }
        #endregion

        #region 流程

        /// <summary>
        /// 设置流程外发策略
        /// </summary>
        protected void SetProcessStrategy(Dictionary<string, object> result)
        {
            var entryId = Convert.ToInt32((string) Context.Request.Form["entryId"]);
            var entryType = Convert.ToInt32((string)Context.Request.Form["entryType"]);
            var strEnabled = (string) Context.Request.Form["strEnabled"];
            var strProcId = (string) Context.Request.Form["strProcId"];
            var strProcType = (string)Context.Request.Form["strProcType"];
            var stgProcAddress = (string)Context.Request.Form["stgProcAddress"];
            // The four fields are parallel comma-separated lists that are matched by position. The
            // loop runs over the enabled list, so the other lists need at least as many items. All
            // four fields must be present, because Split runs on each of them.
            var arrBEnabled = strEnabled.Split(',');
            var arrSProcId = strProcId.Split(',');
            var arrSProcType = strProcType.Split(',');
            var arrStgProcAddress = stgProcAddress.Split(',');
            var nResult = 0;
            for (var i = 0; i < arrBEnabled.Length; i++)
            {
                // The literal text "null" in the process id or address list is sent as an empty
                // string. For example, strProcId "null,12" gives "" for the first strategy and
                // "12" for the second.
                if (arrSProcId[i] == "null")
                {
                    arrSProcId[i] = "";
                }
                if (arrStgProcAddress[i] == "null")
                {
                    arrStgProcAddress[i] = "";
                }
                // Each iteration overwrites nResult, so a failure in an earlier strategy is not
                // kept. These calls use WebsiteUtility.CurrentUserToken rather than
                // GetTokenByCondition.
                nResult = WebsiteUtility.Instance.WorkFlowManagement.SetProcessStrategy(WebsiteUtility.CurrentUserToken,
                                                                                        entryId, entryType,
                                                                                        Convert.ToBoolean(
                                                                                            arrBEnabled[i]),
                                                                                        Convert.ToInt32(
                                                                                            arrSProcType[i]),
                                                                                        arrSProcId[i],
                                                                                        arrStgProcAddress[i]);

            }
            var outwardModel = (string) Context.Request.Form["outwardModel"];
            // Config key 3 stores the outward model for the entry, and GetProcessStrategyByKey
            // reads it back with the same key. This call's code is the one finally returned.
            nResult = WebsiteUtility.Instance.DocumentManagement.SetFolderCfg(WebsiteUtility.CurrentUserToken,
                                                                              entryId,
                                                                              3,
                                                                              outwardModel);

            result["result"] = nResult;
        }
        

        /// <summary>
        /// 根据key获取外发策略
        /// </summary>
        protected void GetProcessStrategyByKey(Dictionary<string, object> result)
        {
            var entryId = Convert.ToInt32((string)Context.Request.Form["entryId"]);
            var entryType = Convert.ToInt32((string)Context.Request.Form["entryType"]);
            List<IMWProcessStrategy> lstStrategy;
            // The instance flag is read with false as its fallback, and it is returned on both
            // branches below.
            var openTheThirdPartyProcess = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("openTheThirdPartyProcess", false);
            var nResult = WebsiteUtility.Instance.WorkFlowManagement.GetNewProcessFolderStrategy(WebsiteUtility.CurrentUserToken, entryId, entryType, out lstStrategy);
            // lstStrategy is read as soon as the service returns, whatever code it gave.
            if (lstStrategy.Count > 0)
            {
                var processStrategylst = new List<Dictionary<string, object>>();
                foreach (var item in lstStrategy)
                {
                    var dict = new Dictionary<string, object>();
                    dict["entryId"] = item.EntryId;
                    dict["entryType"] = item.EntryType;
                    dict["enabled"] = item.Enabled;
                    dict["procType"] = item.ProcType;
                    dict["procId"] = item.ProcId;
                    dict["stgProcAddress"] = item.StgProcAddress;
                    dict["ProcEntryPath"] = item.ProcEntryPath;
                    processStrategylst.Add(dict);
                }
                var outwardModel = "";
                // The outward model comes from config key 3, which SetProcessStrategy writes. This
                // call's code replaces the strategy lookup's code in "result".
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderCfgById(WebsiteUtility.CurrentUserToken,
                                                                                      entryId, 3, ref outwardModel);
                result["outwardModel"] = outwardModel;
                result["processStrategy"] = processStrategylst;
                result["openTheThirdPartyProcess"] = openTheThirdPartyProcess;
                result["result"] = nResult;
            }
            else
            {
                // An empty strategy list is reported as code 1. Only the third-party flag goes
                // with it, with no strategies and no outward model.
                nResult = 1;
                result["openTheThirdPartyProcess"] = openTheThirdPartyProcess;
                result["result"] = nResult;
            }


        }        
      
        #endregion

        #region 授权管理   

        /// <summary>
        /// 获取指定文件夹的继承权限模板id
        /// </summary>
        protected void GetSuccessionPermissionTemplateId(Dictionary<string, object> result)
        {
            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            int templateId;

            // templateId is written only when the lookup returns 0. The code is always written.
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetSuccessionPermissionTemplateId(GetTokenByCondition(), folderId, out templateId);

            if (nResult == 0)
            {
                result["templateId"] = templateId;
                
            }
            result["result"] = nResult;

        }

        #endregion

        #region 生成PDF附件
        /// <summary>
        /// Only a positive integer fileId triggers generation. A missing, non-numeric or
        /// non-positive id leaves result without a "result" key.
        /// </summary>
        private void GeneratePdfAttachment(Dictionary<string, object> result)
        {
            int nResult = 0;
            string strFileId = Context.Request.Form["fileId"];
            int fileId = 0;
            int.TryParse(strFileId, out fileId);
            if (fileId > 0)
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.GeneratePdfAttachment(GetTokenByCondition(), fileId);
                result["result"] = nResult;
            }           

        }
        #endregion

        #region 查看文件是否在归档文件夹中

        /// <summary>
        /// The entryId field can hold either a folder id or a file id, depending on entryType.
        /// </summary>
        private void GetFolderIsArcFolder(Dictionary<string, object> result)
        {
            int folderId = 0;

            string strFolderId = Context.Request.Form["entryId"];
            if (!string.IsNullOrEmpty(strFolderId))
            {
                folderId = Convert.ToInt32(strFolderId);
            }
            else
            {
                // A missing entryId or entryType ends the handler without writing to result.
                // Non-numeric text in either field throws from Convert.ToInt32.
                return;
            }
            int entryType = 0;

            string strEntryType = Context.Request.Form["entryType"];
            if (!string.IsNullOrEmpty(strEntryType))
            {
                entryType = Convert.ToInt32(strEntryType);
            }
            else
            {
                return;
            }            
            int fileFolderId = folderId;
            // Entry type 2 means a file: its parent folder is checked instead. For example,
            // entryType 2 with entryId 57 looks up file 57 and tests its ParentFolderId. Any other
            // type tests the id as a folder.
            if (entryType == 2)
            {
                IEDoc2File file = null;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), folderId, out file);
                if (file != null && file.FileId > 0)
                {
                    fileFolderId = file.ParentFolderId;
                }
                else
                {
                    // If the file cannot be found, the handler returns with no "isArcFolder" or
                    // "result" key.
                    return;
                }
            }
            bool isArcFolder = false;
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderIsArcFolder(GetTokenByCondition(), fileFolderId, ref isArcFolder);

            result["isArcFolder"] = isArcFolder;
            result["result"] = nResult;
        }

        #endregion

        #region 发送文件副本到指定文件夹
        private void SendFileToOtherFolders(Dictionary<string, object> result)
        {
            // The key is set before the checks, so an early return for missing fields also reports
            // 1. The copy calls below never change this value.
            result["result"] = 1;

            string strFileId = Context.Request.Form["fileId"];
            string strFolderIds = Context.Request.Form["folderIds"];
            if (string.IsNullOrEmpty(strFileId) || string.IsNullOrEmpty(strFolderIds))
            {
                return;
            }           

            int fileId = 0;
            // A non-numeric fileId parses to 0, and that 0 is still used in the copy requests.
            int.TryParse(strFileId, out fileId);

            string attachmentName = default;
            // Each target folder gets a separate copy request for the single file. For example,
            // "3,8" issues two calls, one for folder 3 and one for folder 8. The empty array means
            // no folders are copied.
            foreach (var i in CommonFunctions.StringArrayToIntArray(strFolderIds.Split(',')))
            {
                // attachmentName is passed by reference and shared across iterations, so each call
                // sees the value the previous call left.
                WebsiteUtility.Instance.DocumentManagement.CopyAsync(GetTokenByCondition(), new int[] { }, new[] { fileId }, i, false, false, ref attachmentName);
            }
        }

        /// <summary>
        /// 获取文档模板权限
        /// </summary>
        protected void GetTemplatePermission(Dictionary<string, object> result)
        {
            // This wraps the parameterless overload below, which reads the folder id from the
            // query string rather than from the form.
            result["templatePermission"] = GetTemplatePermission();

        }

        protected Dictionary<string, object> GetTemplatePermissionDic(IPermissionTemplate PermissionTemplate)
        {
            var templateDict = new Dictionary<string, object>();
            // The template is flattened for the front end. template_flag is always 0, and
            // template_ownerType is assigned twice with the same value.
            templateDict["template_id"] = PermissionTemplate.TemplateId;
            templateDict["template_name"] = PermissionTemplate.TemplateName;
            templateDict["template_ownerType"] = PermissionTemplate.OwnerType;
            templateDict["template_ownerId"] = PermissionTemplate.OwnerId;
            templateDict["template_flag"] = 0;
            templateDict["template_ownerType"] = PermissionTemplate.OwnerType;

            return templateDict;
        }

        protected List<Dictionary<string, object>> GetTemplatePermission()
        {
            // The folder id comes from the query string, with 0 passed as the fallback value.
            int folderId = PageHelper.GetQueryStringValue("folderId", 0);

            List<IPermissionTemplate> PermissionTemplate;
            // The service's return code is not checked, and the loop below reads the out list
            // directly.
            WebsiteUtility.Instance.DocumentManagement.GetTemplatePermissionByOwnerId(folderId, out PermissionTemplate);


            List<Dictionary<string, object>> templatePermissionDictList = new List<Dictionary<string, object>>();

            foreach (IPermissionTemplate templateDetailSpun in PermissionTemplate)
            {
                templatePermissionDictList.Add(this.GetTemplatePermissionDic(templateDetailSpun));
            }

            return templatePermissionDictList;
        }
        #endregion

        #region 个人设置

        

        private void GetFolderId(Dictionary<string, object> result)
        {
            // A missing or empty folderId looks up folder 0. Non-numeric text throws.
            string folderIdStr = Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(folderIdStr))
            {
                folderId = Convert.ToInt32(folderIdStr);
            }
            IEDoc2Folder folder = null;
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId,
                                                                                   out folder);
            if (nResult == 0)
            {
                // The one-argument GetFolderDict is used here, and its record is stored only on
                // success.
                var dict = GetFolderDict(folder);
                result["folder"] = dict;
            }
            result["result"] = nResult;
        }


        #endregion

        #region 工具方法


        protected Dictionary<string, object> GetFolderDict(IEDoc2Folder folder)
        {
            TeamInfo team = null;
            // A null folder, or one with an id below 1, gives null instead of a record, so callers
            // must allow a null entry.
            if (folder == null || folder.FolderId < 1) return null;

            var dict = new Dictionary<string, object>();
            dict["type"] = 1;
            dict["id"] = folder.FolderId;

            // FolderPath is a backslash-separated id chain. Under the top team folder, two
            // segments mean the folder is a team root and three mean it is a direct child of one.
            // For example, with a top id of 5, "5\12" and "5\12\40" both look up the team of
            // folder 12, and Convert.ToInt32 requires numeric segments.
            var paths = folder.FolderPath.Split('\\');
            if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()))
            {
                if (paths.Length == 2 || paths.Length == 3)
                    WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(paths[1]),
                                                                                    out team);
            }

            // For a team root whose team has status 1, the team's name, id and modify time are
            // shown instead of the folder's own name.
            if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && paths.Length == 2 && team != null && team.TeamStatus == 1)
            {
                dict["name"] = team.TeamName;
                dict["teamId"] = team.TeamId;
                dict["teamModifyTime"] = team.TeamModifyTime;

            }
            else
                dict["name"] = folder.FolderName;

            IEDoc2Folder parentFolder = null;
            // The parent is fetched only for its name. A missing parent gives an empty
            // parentFolderName.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folder.ParentFolderId,
                                                                                   out parentFolder);
            if (parentFolder != null && parentFolder.FolderId > 0)
            {
                // For a direct child of an active team root, the parent is shown by the team name
                // rather than by the root folder's own name.
                if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && paths.Length == 3 && team != null && team.TeamStatus == 1)
                    dict["parentFolderName"] = team.TeamName;
                else
                    dict["parentFolderName"] = parentFolder.FolderName;
            }
                
            else
                dict["parentFolderName"] = "";

            string namePath;
            // namePath is built from the id path by the folder management service.
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath,
                                                                            out namePath);
            dict["size"] = folder.FolderSize;
            dict["alertSize"] = folder.FolderAlertSize;
            // string.Format turns a null extension list into an empty string instead of null.
            dict["forbiddenFileExtensions"] = string.Format("{0}", folder.FolderForbiddenFileExtensions);
            dict["maxFolderSize"] = folder.FolderMaxFolderSize;
            dict["maxFileSize"] = folder.FolderMaxFileSize;
            dict["createTime"] = folder.FolderCreateTime;
            dict["namePath"] = namePath;
            var userId = folder.FolderCreateOperator;
            dict["creatorId"] = userId;
            dict["creatorName"] = folder.FolderCreateOperatorName;
            dict["code"] = folder.FolderCode;
            dict["state"] = folder.FolderState; //文件夹重命名专有属性
            dict["modifyTime"] = folder.FolderModifyTime; //文件夹重命名专有属性
            dict["securityLevel"] = folder.SecurityLevelId;
            dict["childFolderCount"] = folder.FolderChildFoldersCount;
            dict["childFileCount"] = folder.FolderChildFilesCount;
            dict["path"] = folder.FolderPath;
            dict["isDeleted"] = folder.IsDeleted;
            dict["editorId"] = folder.FolderModifyOperator;
            dict["editorName"] = folder.FolderModifyOperatorName;
            dict["parentFolderId"] = folder.ParentFolderId;
            dict["remark"] = folder.FolderRemark;
            int permission;
            // The permission is calculated for the current token and this folder id. Its return
            // code is not checked.
            WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(GetTokenByCondition(), folder.FolderId,
                                                                              out permission);
            dict["permission"] = permission;

            string strEnabledFolderTypeSet = "";
            // Config key 2 holds the enabled folder type set. The value stays an empty string if
            // nothing is written back.
            WebsiteUtility.Instance.DocumentManagement.GetFolderCfgById(GetTokenByCondition(), folder.FolderId, 2, ref strEnabledFolderTypeSet);
            dict["enabledFolderTypeSet"] = strEnabledFolderTypeSet;
            dict["folderType"] = folder.FolderType;

            return dict;
        }

        #endregion

        #region 查看文件是否是安全管理对象

        private void GetIsSecurityObject(Dictionary<string, object> result)
        {
            // The form keys here start with capital letters ("EntryType", "EntryId"), unlike most
            // handlers in this file.
            string strEntryType = Context.Request.Form["EntryType"];
            string strEntryId = Context.Request.Form["EntryId"];

            int nEntryId = 0;
            // A missing or non-numeric EntryId parses to 0.
            int.TryParse(strEntryId, out nEntryId);

            // Result 1 is reported only when all of these hold: the "Security" module is licensed,
            // the content safe engine is "SDC", the strategy lookup returns 0, and the strategy is
            // enabled. Every other path falls through to 0.
            if (SystemManager.LicenseInfo.IsModuleEnable("Security"))
            {
                if (WebsiteUtility.InstanceConfig.ContentSafeEngine == "SDC")
                {
                    // EntryType "1" is checked as a folder. Any other value, including a missing
                    // one, is checked as a file.
                    if (strEntryType == (1).ToString())
                    {
                        FolderSecurityStrategy stg;
                        var nResult = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(
                            GetTokenByCondition(), nEntryId, out stg
                        );
                        if (nResult == 0 && stg.Enabled)
                        {
                            result["result"] = 1;
                            return;
                        }
                    }
                    else
                    {
                        SecurityStrategy stg;
                        var nResult = WebsiteUtility.Instance.SecurityManagement.GetFileSecurityStrategy(
                            GetTokenByCondition(), nEntryId, out stg
                        );
                        if (nResult == 0 && stg.Enabled)
                        {
                            result["result"] = 1;
                            return;
                        }
                    }
                }
            }

            result["result"] = 0;
        }
        #endregion

        #region
        private void GetIsNoSecurityObject(Dictionary<string, object> result)
        {
            string strEntryType = Context.Request.Form["EntryType"];
            string strEntryId = Context.Request.Form["EntryId"];

            int nEntryId = 0;
            int.TryParse(strEntryId, out nEntryId);
            // Upload types are written before any check, so they are present even when the handler
            // returns early.
            result["uploadTypes"] = GetUploadTypesDictList();
            int newEntryId = nEntryId;
            // For a file (type "2"), the process strategy is looked up on the file's parent
            // folder. The security strategy below still uses the file id itself.
            if (strEntryType == (2).ToString())
            {
                IEDoc2File file;
                // The file is read without a token, and a missing file id stops the call here.
                WebsiteUtility.Instance.DocumentManagement.GetFileById(nEntryId, out file);
                if (file == null)
                {
                    return;
                }
                newEntryId = file.ParentFolderId;
            }
            // newEntryId is the parent folder for a file and the entry's own id otherwise.
            result["processStrategy"] = GetProcessFolderStrategyListDict(newEntryId);

            // This adds the IsSDCIndetity condition that GetIsSecurityObject lacks. Without an SDC
            // identity, the strategy lookups are skipped.
            if (SystemManager.LicenseInfo.IsModuleEnable("Security") && WebsiteUtility.IsSDCIndetity)
            {
                if (WebsiteUtility.InstanceConfig.ContentSafeEngine == "SDC")
                {
                    if (strEntryType == (1).ToString())
                    {
                        FolderSecurityStrategy stg;
                        var nResult = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(
                            GetTokenByCondition(), nEntryId, out stg
                        );
                        // An enabled strategy gives 0, the reverse of GetIsSecurityObject.
                        if (nResult == 0 && stg.Enabled)
                        {
                            result["result"] = 0;
                            return;
                        }
                    }
                    else
                    {
                        SecurityStrategy stg;
                        var nResult = WebsiteUtility.Instance.SecurityManagement.GetFileSecurityStrategy(
                            GetTokenByCondition(), nEntryId, out stg
                        );
                        if (nResult == 0 && stg.Enabled)
                        {
                            result["result"] = 0;
                        
                        return;
                        }
                    }
                }

            }           
            // The result is 1 only when there is an SDC identity and none of the checks above
            // found an enabled strategy.
            if (WebsiteUtility.IsSDCIndetity)
            {
                result["result"] = 1;
            }
            else
            {
                result["result"] = 0;
            }
        }
        #endregion

        #region 文件夹配置
        /// <summary>
        ///获取文件夹的配置信息
        /// </summary>
        protected void GetFolderCfg(Dictionary<string, object> result)
        {

            // A missing folderId becomes 0, and non-numeric text throws.
            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);

            IEDoc2Folder folder = null;

            var nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folder);

            if (nResult == 0)
            {
                var folderCfgDictList = new List<Dictionary<string, object>>();

                //获取文件夹的继承关系路径
                List<IEDoc2FolderConfig> lstFolderConfig = new List<IEDoc2FolderConfig>();
                // The config list is filled from the folder's id path, and the dictionary of each
                // config item is returned in the order the service gives.
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderConfig(folder.FolderPath, ref lstFolderConfig);

                //记录当前文件夹与前置文件夹的配置信息
                foreach (var item in lstFolderConfig)
                {
                    // Each item's DicFolderCfg dictionary is added by reference, not copied into a
                    // new dictionary.
                    var dict = item.DicFolderCfg;
                    folderCfgDictList.Add(dict);
                }

                result["folderCfg"] = folderCfgDictList;
            }
            var expirationMemberStr = "";
            var numberDay = "";
            // The expiration details are fetched with type 1 even when the folder lookup failed.
            // The keys are written every time, while "folderCfg" is written only on success.
            GetExpirationInfo(folderId, 1, out expirationMemberStr, out numberDay);
            result["expirationDay"] = numberDay;
            result["expirationMemberStr"] = expirationMemberStr;
            result["result"] = nResult;
        }

        /// <summary>
        /// 设置文件夹的配置信息
        /// </summary>
        protected void SetFolderCfg(Dictionary<string, object> result)
        {

            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);

            var xmlCfgStr = (string)Context.Request.Form["xmlCfg"];

            IEDoc2Folder folder = null;

            // The folder is checked with the token-less GetFolderById overload. The configuration
            // is written only if that check returns 0, so a missing folder returns its lookup code
            // without a write.
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folder);

            if (nResult == 0)
            {
                // The XML configuration string is passed to the service unchanged, with no parsing
                // here.
                nResult = WebsiteUtility.Instance.EDoc2FolderManagement.SetFolderConfig(GetTokenByCondition(), folderId,
                xmlCfgStr);
            }
            result["result"] = nResult;
        }
        
        #endregion

        #region 落实国密办测评方面

        /// <summary>
        /// 浏览时插入文档下载描述
        /// </summary>
        protected void InsertDownloadDesc(Dictionary<string, object> result)
        {

            // A missing fileId becomes 0, and non-numeric text throws.
            var fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);

            //下载描述
            var downloadDesc = (string)Context.Request.Form["downloadDesc"];

            // The current user's name is sent with the record, together with the file id, the
            // constant 314 and the client's description text.
            var user = WebsiteUtility.CurrentUser;

            var nResult = WebsiteUtility.Instance.DocumentManagement.InsertDownloadDesc(GetTokenByCondition(),
                user.Name, fileId, 314, downloadDesc);

            result["result"] = nResult;
        }


        #endregion
    }
}
