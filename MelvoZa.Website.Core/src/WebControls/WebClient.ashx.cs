/*
 * Handles the web client's AJAX-style requests for a document management site. Each handler reads
 * its inputs from the current request's form or query string and calls the document, folder,
 * organization, security, storage or system managers through WebsiteUtility.Instance, authorizing
 * with GetTokenByCondition() or the current user's token. It writes a status code under "result"
 * (or under another key in a few handlers) plus payload data into the dictionary the caller passes
 * in. The two packing-progress handlers do not compute progress locally; they post the task id to
 * a transport service and copy known keys from its reply. Several handlers chain calls in a fixed
 * order, so a failure code from one step stops or replaces the later ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Collections;
using MelvoZa.Document;
using MelvoZa.ICore;
using MelvoZa.Dto.Org;
using MelvoZa.Common;
using System.Linq;
using System.Drawing.Imaging;
using DIR = System.IO.Directory;
using FIL = System.IO.File;
using PATH = System.IO.Path;
using MelvoZa.Watermark;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using MelvoZa.Security;
using MelvoZa.Package.Log;
using MelvoZa.TaskPlan;
using MelvoZa.Common.HttpRequest;
using MelvoZa.FDFS;
using MelvoZa.AppService.Core;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        /// <summary>
        /// 获取文件打包下载进度信息
        /// </summary>
        /// <param name="dic"></param>
        public void GetZipProgress(System.Collections.Generic.Dictionary<string, object> dic)
        {
            // Only the posted form is consulted here, unlike GetDiffFileProgress, which also falls
            // back to the query string.
            string taskId = PageHelper.GetFormValue("pTaskId", String.Empty);
            if (string.IsNullOrEmpty(taskId))
            {
                // Add, not the indexer, is used, so the caller's dictionary must not already hold
                // "result" or Add throws ArgumentException.
                dic.Add("result", -1);
                return;
            }
            // The module and fun pair tells the transport service which handler to run; pTaskId is
            // the only payload it needs to look up the packing task.
            IDictionary<string, string> argms = new Dictionary<string, string>();
            argms.Add("module", "WebClient");
            argms.Add("fun", "GetZipProgress");
            argms.Add("pTaskId", taskId);
            // The endpoint comes from the TransportUrl setting and falls back to the built-in
            // default address when the setting is missing.
            var url = PageHelper.GetConfigurationSettingsValue("TransportUrl", "http://transport:6261");
            // The reply is exposed as a parsed dictionary in Dict and as the raw text in RawData;
            // Dict is null when the reply could not be used as a dictionary.
            var apiResult = ApiRequest.Post(url, "WebCore", argms, true);
            // When there is no parsed reply, the client gets -1 and the raw reply is logged so the
            // failure can be traced.
            if (apiResult.Dict == null)
            {
                dic.Add("result", -1);
                LogManager.Info("转发请求下载进度条出错", apiResult.RawData);
                return;
            }
            // Each of the eight known keys is copied only when the transport reply contains it;
            // keys the reply omits stay absent, and any other keys in the reply are dropped.
            object resultObj;
            if (apiResult.Dict.TryGetValue("result", out resultObj))
            {
                // The indexer is used from here on, so a "result" value sent back by the transport
                // service simply overwrites nothing and is stored as returned, boxed object and
                // all.
                dic["result"] = resultObj;
            }
            object pTaskIdObj;
            if (apiResult.Dict.TryGetValue("pTaskId", out pTaskIdObj))
            {
                dic["pTaskId"] = pTaskIdObj;
            }
            object currentFileNameObj;
            if (apiResult.Dict.TryGetValue("currentFileName", out currentFileNameObj))
            {
                dic["currentFileName"] = currentFileNameObj;
            }
            object exObj;
            if (apiResult.Dict.TryGetValue("ex", out exObj))
            {
                dic["ex"] = exObj;
            }
            object remainTimeObj;
            if (apiResult.Dict.TryGetValue("remainTime", out remainTimeObj))
            {
                dic["remainTime"] = remainTimeObj;
            }
            object statusObj;
            if (apiResult.Dict.TryGetValue("status", out statusObj))
            {
                dic["status"] = statusObj;
            }
            object zipNameObj;
            if (apiResult.Dict.TryGetValue("zipName", out zipNameObj))
            {
                dic["zipName"] = zipNameObj;
            }
            object percentObj;
            if (apiResult.Dict.TryGetValue("percent", out percentObj))
            {
                dic["percent"] = percentObj;
            }
        }
        /// <summary>
        /// 获取差异文件打包进度
        /// </summary>
        /// <param name="result"></param>
        public void GetDiffFileProgress(System.Collections.Generic.Dictionary<string, object> result)
        {
            // The task id may arrive either in the form body or in the query string; the form
            // value wins when both are present.
            string taskId = PageHelper.GetFormValue("pTaskId", String.Empty);
            if (string.IsNullOrEmpty(taskId))
            {
                taskId = PageHelper.GetQueryStringValue("pTaskId", "");
            }
            if (string.IsNullOrEmpty(taskId))
            {
                // Code 7 marks a request that carries no task id at all, whereas -1 below marks a
                // failed or unreadable transport reply.
                result["result"] = 7;
                return;
            }
            IDictionary<string, string> argms = new Dictionary<string, string>();
            argms.Add("module", "WebClient");
            argms.Add("fun", "GetDiffFileProgress");
            argms.Add("pTaskId", taskId);
            var url = PageHelper.GetConfigurationSettingsValue("TransportUrl", "http://transport:6261");
            // Same forwarding scheme as GetZipProgress, but only result, pTaskId and status are
            // relayed back for a diff-file task.
            var apiResult = ApiRequest.Post(url, "WebCore", argms, true);
            if (apiResult.Dict == null)
            {
                result.Add("result", -1);
                LogManager.Info("转发请求差异下载进度条出错", apiResult.RawData);
                return;
            }
            object resultObj;
            if (apiResult.Dict.TryGetValue("result", out resultObj))
            {
                result["result"] = resultObj;
            }
            object pTaskIdObj;
            if (apiResult.Dict.TryGetValue("pTaskId", out pTaskIdObj))
            {
                result["pTaskId"] = pTaskIdObj;
            }
            object statusObj;
            if (apiResult.Dict.TryGetValue("status", out statusObj))
            {
                result["status"] = statusObj;
            }
        }

        /// <summary>
        /// 设置文件夹版本策略
        /// </summary>
        /// <param name="result"></param>
        private void SetFolderPropertyVerStrategy(System.Collections.Generic.Dictionary<string, object> result)
        {
            int nResult = 0;
            // folderId and the integer flags read with .ToString() must be present and numeric; a
            // missing field throws NullReferenceException and text such as "abc" throws
            // FormatException.
            int folderId = Convert.ToInt32(Context.Request.Form["folderId"].ToString());

            bool VerStrategyIsAuditing, VerStrategyIsCheckOut, StrategyStrategyEnableMetaVer;
            // The auditing, metadata-version and check-out flags arrive as integers, and only
            // exactly 1 counts as true; 0, 2 or -1 all become false.
            if (Convert.ToInt32(Context.Request.Form["folderProperty_VerStrategyIsAuditing"].ToString()) == 1)
            {
                VerStrategyIsAuditing = true;
            }
            else
            {
                VerStrategyIsAuditing = false;
            }
            if (Convert.ToInt32(Context.Request.Form["folderProperty_StrategyEnableMetaVer"].ToString()) == 1)
            {
                StrategyStrategyEnableMetaVer = true;
            }
            else
            {
                StrategyStrategyEnableMetaVer = false;
            }
            int VerStrategyType = Convert.ToInt32(Context.Request.Form["folderProperty_VerStrategyType"].ToString());
            int PrimaryVerNum = Convert.ToInt32(Context.Request.Form["folderProperty_PrimaryVerNum"].ToString());
            int SecondaryVerNum = Convert.ToInt32(Context.Request.Form["folderProperty_SecondaryVerNum"].ToString());
            if (Convert.ToInt32(Context.Request.Form["folderProperty_VerStrategyIsCheckOut"].ToString()) == 1)
            {
                VerStrategyIsCheckOut = true;
            }
            else
            {
                VerStrategyIsCheckOut = false;
            }

            bool AutoDelSubVer = false;
            bool AutoDelVer = false;
            bool AutoPubNewFile = false;
            bool AutoDelOldVer = false;
            bool StrategyEnableSubVer = false;//使用分支版本
            // These five flags arrive as boolean text instead. Convert.ToBoolean accepts "true" or
            // "false" in any case and returns false for a missing (null) field, but "1" throws
            // FormatException.
            AutoDelSubVer = Convert.ToBoolean((string)Context.Request.Form["folderProperty_AutoDelSubVer"]);
            AutoDelVer = Convert.ToBoolean((string)Context.Request.Form["folderProperty_AutoDelVer"]);
            AutoPubNewFile = Convert.ToBoolean((string)Context.Request.Form["folderProperty_StrategyAutoPubNewFile"]);
            AutoDelOldVer = Convert.ToBoolean((string)Context.Request.Form["folderProperty_StrategyAutoDelOldVers"]);
            StrategyEnableSubVer = Convert.ToBoolean((string)Context.Request.Form["folderProperty_StrategyEnableSubVer"]);
            // The overlay strategy defaults to 1 when the form omits it.
            int OverlayStrategy = PageHelper.GetFormValue("overlayStrategy", 1);

            // Version strategy type 0 forces every versioning option off and the version counts to
            // -1 before saving. VerStrategyIsAuditing and AutoDelOldVer are not reset, so the
            // scheduled old-version cleanup below still follows the posted AutoDelOldVer value.
            if (VerStrategyType == 0)
            {
                OverlayStrategy = 1;
                PrimaryVerNum = -1;
                SecondaryVerNum = -1;
                StrategyStrategyEnableMetaVer = false;
                VerStrategyIsCheckOut = false;
                AutoDelSubVer = false;
                AutoDelVer = false;
                AutoPubNewFile = false;
                StrategyEnableSubVer = false;
            }

            IEDoc2Folder folder;
            // The folder object returned here supplies the id passed to SetVersionStrategy; the
            // lookup's own status code is not checked.
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(this.GetTokenByCondition(), folderId, out folder);
            nResult = WebsiteUtility.Instance.EDoc2FolderManagement.SetVersionStrategy(this.GetTokenByCondition(), folder.FolderId, VerStrategyIsAuditing, VerStrategyType, PrimaryVerNum,
                SecondaryVerNum, StrategyStrategyEnableMetaVer, VerStrategyIsCheckOut, AutoDelSubVer, AutoDelVer, AutoPubNewFile, AutoDelOldVer, OverlayStrategy, StrategyEnableSubVer);

            //nResult计划任务
            if (nResult == 0)
            {
                // Scheduling only happens after the strategy was saved with code 0. Turning
                // AutoDelOldVer on creates or updates a plan and task, and turning it off removes
                // them.
                if (AutoDelOldVer)
                {
                    // The plan name, task name and task assembly all reuse this per-folder mark,
                    // so a folder has at most one cleanup plan under that name; folder 42 gives
                    // "AutoDelOldVer_42".
                    string taskFolderMark = string.Format("AutoDelOldVer_{0}", folderId);
                    int planPeriods = Convert.ToInt32((string)Context.Request.Form["planPerods"]);
                    int planDay = Convert.ToInt32((string)Context.Request.Form["day"]);
                    int planTime = Convert.ToInt32((string)Context.Request.Form["time"]);
                    // The default run time is a fixed January 1999 date whose day and hour come
                    // from the form, e.g. day=15 and time=3 give 1999-01-15 03:00. A day outside
                    // 1–31 or an hour outside 0–23 throws ArgumentOutOfRangeException.
                    DateTime planExecTime = new DateTime(1999, 1, planDay, planTime, 0, 0);
                    string TaskAssembly = taskFolderMark;
                    string TaskInfo = (string)Context.Request.Form["taskInfo"];
                    string TaskName = taskFolderMark;

                    string planExec = (string)Context.Request.Form["planExecTime"];
                    // For period 7 with a posted planExecTime, the year, month and day come from
                    // that date and only the hour comes from "time", e.g. "2030-06-09" with
                    // time=22 gives 2030-06-09 22:00.
                    if (planPeriods == 7 && !string.IsNullOrEmpty(planExec))
                    {
                        DateTime dtPlanExec = Convert.ToDateTime(planExec);
                        planExecTime = new DateTime(dtPlanExec.Year, dtPlanExec.Month, dtPlanExec.Day, planTime, 0, 0);
                    }
                    int planid = Convert.ToInt32((string)Context.Request.Form["planId"]);
                    int taskid = Convert.ToInt32((string)Context.Request.Form["taskId"]);
                    // Zero plan and task ids mean nothing is scheduled yet, so a new plan and task
                    // are created; otherwise the existing pair identified by the posted ids is
                    // changed.
                    if (planid == 0 && taskid == 0)
                    {
                        // CreatePlan fills planid through ref, and CreateTask needs that new id to
                        // attach the task to the plan.
                        nResult = WebsiteUtility.Instance.SystemManagement.CreatePlan(this.GetTokenByCondition(), planExecTime, taskFolderMark, planPeriods, ref planid);
                        if (nResult == 0)
                        {
                            // The status of CreateTask is overwritten by the GetPlanByName call on
                            // the next line, so only the reread's status reaches the client.
                            nResult = WebsiteUtility.Instance.SystemManagement.CreateTask(this.GetTokenByCondition(), planid, TaskName, TaskInfo, TaskAssembly);
                            IEDoc2Plan plan = null;
                            // The plan is reread by name so the client receives the stored
                            // schedule, including its id, for its next save.
                            nResult = WebsiteUtility.Instance.SystemManagement.GetPlanByName(this.GetTokenByCondition(), taskFolderMark, ref plan);
                            if (nResult == 0)
                            {
                                Dictionary<string, object> planInfo = new Dictionary<string, object>();
                                planInfo["planId"] = plan.PlanId;
                                planInfo["planName"] = plan.PlanName;
                                planInfo["planPeriods"] = plan.PlanPeriods;
                                planInfo["planDay"] = plan.PlanExecuteTime.Day;
                                planInfo["planTime"] = plan.PlanExecuteTime.Hour;
                                // execTime keeps only the date part of the stored run time, with
                                // the time of day set to midnight.
                                planInfo["execTime"] = new DateTime(plan.PlanExecuteTime.Year, plan.PlanExecuteTime.Month, plan.PlanExecuteTime.Day, 0, 0, 0, 0);
                                System.Collections.Generic.List<IEDoc2Task> task = new System.Collections.Generic.List<IEDoc2Task>();
                                // Tasks are looked up by the same name mark. When the call
                                // succeeds the code reads task[0] directly, so it relies on the
                                // lookup returning at least one task.
                                nResult = WebsiteUtility.Instance.SystemManagement.GetTashInfo(this.GetTokenByCondition(), taskFolderMark, ref task);
                                if (nResult == 0)
                                {
                                    planInfo["taskInfo"] = task[0].TaskInfo;
                                    planInfo["taskName"] = task[0].TaskName;
                                    planInfo["taskId"] = task[0].TaskId;
                                    planInfo["taskAssembly"] = task[0].TaskAssembly;
                                }
                                // The plan dictionary is returned even when the task lookup
                                // failed; it then just lacks the task keys.
                                result["plan"] = planInfo;
                            }

                        }

                    }
                    else
                    {
                        nResult = WebsiteUtility.Instance.SystemManagement.ChangePlan(this.GetTokenByCondition(), planid, planExecTime, taskFolderMark, planPeriods);
                        if (nResult == 0)
                        {
                            nResult = WebsiteUtility.Instance.SystemManagement.ChangeTask(this.GetTokenByCondition(), taskid, planid, TaskName, TaskInfo, TaskAssembly);
                        }
                        // Code 3901 from ChangePlan or ChangeTask is reported to the client as
                        // success (0).
                        if (nResult == 3901)
                        {
                            nResult = 0;
                        }
                    }
                }
                else
                {
                    string taskFolderMark = string.Format("AutoDelOldVer_{0}", folderId);
                    int planid = Convert.ToInt32((string)Context.Request.Form["planId"]);
                    // A zero plan id means nothing was scheduled, so there is nothing to undo.
                    // Otherwise the plan is removed by name first, and its task by plan id only if
                    // that succeeded.
                    if (planid != 0)
                    {
                        nResult = WebsiteUtility.Instance.SystemManagement.UndoPlan(this.GetTokenByCondition(), taskFolderMark);
                        if (nResult == 0)
                        {
                            nResult = WebsiteUtility.Instance.SystemManagement.UndoTask(this.GetTokenByCondition(), planid);
                        }
                    }
                }
            }

            // The status reported is the last one assigned along the path taken: the strategy
            // save, or the final plan or task call.
            result["result"] = nResult;
        }

        /// <summary>
        /// 在线打开合法性检查
        /// </summary>
        /// <param name="result"></param>
        private void CheckExtension(System.Collections.Generic.Dictionary<string, object> result)
        {
            int QueryFileId = 0;
            // A missing or non-numeric fileId leaves QueryFileId at 0 instead of throwing, and the
            // checks below then run against id 0.
            int.TryParse((string)Context.Request.Form["fileId"], out QueryFileId);
            result["fileId"] = QueryFileId;
            // Name and size are preset so every early return below still sends these keys, with an
            // empty name and size "0".
            result["fileName"] = string.Empty;
            result["fileSize"] = "0";
            int nResult = 0;
            // The checks run in a fixed order and stop at the first failure: an ISO file gives
            // 627, a disallowed extension gives 623, and an SDC-encrypted file gives 2902.
            if (CheckISOFile(QueryFileId))
            {
                nResult = 627;
            }
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            if (!CheckFileExtension(QueryFileId))
            {
                nResult = 623;
            }
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            if (CheckFileSdcSec(QueryFileId))
            {
                nResult = 2902;
            }
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            int checkOutverId = 0;
            IEDoc2FileVer fileVer = null;
            int FileState = 0;

            string currentOperator = null;
            // GetExtEditFileVer fills in the version to edit, the file's state and its current
            // operator through ref parameters; those values are read only when it returns 0.
            nResult = WebsiteUtility.Instance.DocumentManagement.GetExtEditFileVer(this.GetTokenByCondition(), QueryFileId, ref checkOutverId, ref FileState, ref currentOperator, ref fileVer);
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            result["result"] = nResult;
            // Name and size are taken from the file version returned by GetExtEditFileVer rather
            // than from the file record.
            result["fileName"] = fileVer.File_VerName;
            result["fileSize"] = fileVer.File_Size;
            result["fileState"] = FileState;
            result["currentOperator"] = currentOperator;
        }

        /// <summary>
        /// 检查是否启用过密
        /// </summary>
        /// <param name="QueryFileId"></param>
        /// <returns></returns>
        private bool CheckFileSdcSec(int QueryFileId)
        {
            //存在加密电子文件不能在线编辑，过滤启用加密按钮 加密文档不进入编辑 在线编辑不允许 禁止编辑修改
            if (SystemManager.LicenseInfo.IsModuleEnable("Security") && !WebsiteUtility.IsSDCIndetity
                && WebsiteUtility.InstanceConfig.ContentSafeEngine == "SDC")
            {
                // The strategy check only runs when all three conditions hold: the Security module
                // is licensed, the request is not an SDC identity, and the content-safe engine is
                // configured as "SDC". Otherwise the file always counts as not encrypted.
                MelvoZa.Security.SecurityStrategy strategy;
                int sdcresult = WebsiteUtility.Instance.SecurityManagement.GetFileSecurityStrategy(GetTokenByCondition(), QueryFileId, out strategy);
                //如果文件启用了加密效用就直接返回true
                if (sdcresult == 0 && strategy.Enabled)
                {
                    // A failed strategy lookup (non-zero sdcresult) falls through to false, so the
                    // file is then treated as not encrypted.
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 获取USER_GU_ID
        /// </summary>
        /// <param name="result"></param>
        private void GetUserGuId(System.Collections.Generic.Dictionary<string, object> result)
        {
            string userGUID = "";
            int nResult;
            UserInfo user;
            nResult = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(this.GetTokenByCondition(), out user, false);
            if (nResult == 0)
            {
                // On failure the GUID stays the empty string, and the client has to check "result"
                // to tell a failure from an empty id.
                userGUID = user.ID;
            }
            result["userGuId"] = userGUID;
            result["result"] = nResult;
        }

        /// <summary>
        /// 删除安全级别
        /// </summary>
        /// <param name="result"></param>
        private void DeleteSecLevel(System.Collections.Generic.Dictionary<string, object> result)
        {
            // Ids are posted as one newline-separated string, e.g. "3\n7" deletes levels 3 and 7.
            // An empty piece, as from a trailing newline, throws FormatException in
            // Convert.ToInt32.
            string[] idList = ((string)Context.Request.Form["secLevelId"]).Split('\n');
            int nResult = 0;
            foreach (string id in idList)
            {
                int i = Convert.ToInt32(id);
                // Each deletion overwrites nResult, so only the last deletion's status is
                // reported; an earlier failure followed by a success reports 0.
                nResult = WebsiteUtility.Instance.DocumentManagement.DeleteSecLevel(this.GetTokenByCondition(), i);
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 修改安全级别
        /// </summary>
        /// <param name="result"></param>
        private void ChangeSecLevel(System.Collections.Generic.Dictionary<string, object> result)
        {
            SecLevel level = new SecLevel();
            // All three fields are required for an update: Convert.ToInt32 turns a missing id or
            // degree into 0 rather than throwing, but non-numeric text throws FormatException.
            level.SecLevelId = Convert.ToInt32((string)Context.Request.Form["secLevelId"]);
            level.SecLevelName = (string)Context.Request.Form["secLevelName"];
            level.SecLevelDegree = Convert.ToInt32((string)Context.Request.Form["secLevelDegree"]);
            int nResult = WebsiteUtility.Instance.DocumentManagement.ModifySecLevel(this.GetTokenByCondition(), level);

            result["result"] = nResult;
        }

        /// <summary>
        /// 获取安全级别列表
        /// </summary>
        /// <param name="result"></param>
        private void GetSecLevel(System.Collections.Generic.Dictionary<string, object> result)
        {
            System.Collections.Generic.List<SecLevel> levelList;
            // The list is stored even when the call failed, in which case it holds whatever the
            // out parameter was set to.
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetSecLevelList(this.GetTokenByCondition(), out levelList);
            result["secLevelList"] = levelList;
            result["result"] = nResult;
        }

        /// <summary>
        /// 创建安全级别
        /// </summary>
        /// <param name="result"></param>
        private void CreateSecLevel(System.Collections.Generic.Dictionary<string, object> result)
        {
            SecLevel level = new SecLevel();

            level.SecLevelName = (string)Context.Request.Form["secLevelName"];
            level.SecLevelDegree = Convert.ToInt32((string)Context.Request.Form["secLevelDegree"]);
            int nId;
            // The new level's id comes back through nId and is returned alongside the status so
            // the client can refer to the new level.
            int nResult = WebsiteUtility.Instance.DocumentManagement.CreateSecLevel(this.GetTokenByCondition(), level, out nId);
            result["secLevelId"] = nId;
            result["result"] = nResult;
        }

        /// <summary>
        /// Puts the ids of the top public and top personal folders into the client data; neither
        /// call's status is checked, so each key receives whatever the out parameter holds.
        /// </summary>
        private void PreRenderGetTopFld(Dictionary<string, object> clientData)
        {
            var token = this.GetTokenByCondition();
            int outFldId;
            WebsiteUtility.Instance.DocumentManagement.GetTopPublicFolderId(token, out outFldId);
            clientData["topPubFldId"] = outFldId;
            // outFldId is reused for the second lookup after its first value has already been
            // stored under topPubFldId.
            WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(token, out outFldId);
            clientData["topPsnFldId"] = outFldId;
        }

        /// <summary>
        /// Puts the current user's favorites id into the client data, using 0 when there is no
        /// current user.
        /// </summary>
        private void PreRenderGetPsnFavId(Dictionary<string, object> clientData)
        {
            var user = WebsiteUtility.CurrentUser;
            int favoriteId;
            if (user != null)
            {
                favoriteId = user.FavoriteId;
            }
            else
            {
                favoriteId = 0;
            }
            clientData["favoriteId"] = favoriteId;
        }

        /// <summary>
        /// 在线新建文件
        /// </summary>
        /// <param name="result"></param>
        private void CreateFileFromOnline(System.Collections.Generic.Dictionary<string, object> result)
        {
            string folderId = (string)Context.Request.Form["folderId"];
            string fileName = (string)Context.Request.Form["fileName"];
            string fileDesc = (string)Context.Request.Form["fileDesc"];
            string fileType = (string)Context.Request.Form["fileType"];

            // folderId must be numeric; a missing value converts to 0 and non-numeric text throws
            // FormatException before the result is written.
            int currentFolderId = Convert.ToInt32(folderId);

            int nresult = 0;
            // The reported result is always 0 once the folder id converts.
            result["result"] = nresult;
            return;
        }


        /// <summary>
        ///写文件//在线新建txt文件 
        /// </summary>
        /// <param name="strTitle"></param>
        /// <param name="strContent"></param>
        private bool WriteFile(string strTitle, string strContent, out string htmlfilename)
        {
            //当前时间,在路径前加上此时间，保证生成的html网页文件不会覆盖
            htmlfilename = DateTime.Now.ToString("yyyyMMddHHmmss") + ".html";

            //此路径必须得在工程下自己建立个文件夹用来保存生成的临时html文件
            var npath = Path.Combine(System.AppContext.BaseDirectory, "~/FileTemplates/");
            Encoding encoding = Encoding.UTF8;
            //	读取模板
            var nmoubupath = Path.Combine(System.AppContext.BaseDirectory, "~/FileTemplates/HTMLTemplate.html");
            StreamReader srOut = null;
            StreamWriter swOut = null;

            string strHtmlOut = "";
            try
            {
                // Failing to read the template returns false before anything is written; the
                // reader is closed in the catch only on that path.
                srOut = new StreamReader(nmoubupath, encoding);
                strHtmlOut = srOut.ReadToEnd();

            }
            catch (Exception e)
            {
                srOut?.Close();
                return false;
            }

            //替换标题和内容：
            strHtmlOut = strHtmlOut.Replace("ShowArticle", strTitle);
            // The title is substituted before the content, so title text containing the word
            // "content" is itself replaced by strContent. Both Replace calls change every
            // occurrence of their marker, not just the first.
            strHtmlOut = strHtmlOut.Replace("content", strContent);//strContent
            //生成新的网页文件：
            try
            {
                // The output path is built by string concatenation of the folder path and the
                // timestamp name, and the finally block closes the writer on both success and
                // failure.
                swOut = new StreamWriter(npath + htmlfilename, false, encoding);
                swOut.Write(strHtmlOut);
                swOut.Flush();
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                swOut?.Close();
            }

            return true;
        }
        /// <summary>
        /// 通过模板新建文件
        /// </summary>
        /// <param name="result"></param>
        private void CreateFileFromTemplate(System.Collections.Generic.Dictionary<string, object> result)
        {
            string token = this.GetTokenByCondition();
            // The token must map to an authenticated user, both to create the file and to supply
            // the security level and the NewComplete owner later; without one the code returns 4.
            UserInfo user = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(token);

            if (user == null)
            {
                result["result"] = 4;
                return;
            }

            string folderId = (string)Context.Request.Form["folderId"];
            string fileName = (string)Context.Request.Form["fileName"];
            string fileDesc = (string)Context.Request.Form["fileDesc"];
            string fileType = (string)Context.Request.Form["type"];
            string templateFileId = (string)Context.Request.Form["templateFileId"];
            string codeFuncPara = (string)Context.Request.Form["templateCfgXml"];

            //检查子文件是否可以新建文档           
            int currentFolderId = 0;
            int currentFileId = 0;
            IEDoc2FileVer   fileVersion = null;

            // The folder id has to parse before anything else. Failure gives result 7 with a
            // folder-not-found message, and this is the last error path that sets "result" as a
            // number.
            if (!int.TryParse(folderId, out currentFolderId))
            {
                result["result"] = 7;
                result["error"] = SR.GetString("Error_FolderNotFound");
                return;
            }

            int nResult = 0;
            // A template type takes precedence over a template file id. If neither is usable,
            // fileVersion stays null and the parameter check below reports it.
            if (!string.IsNullOrEmpty(fileType))//文件模板
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.GetTemplateFileVer(fileType, ref fileVersion);
            }
            else if (!string.IsNullOrEmpty(templateFileId) && int.TryParse(templateFileId, out currentFileId))
            {
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileVerByFileId(currentFileId, ref fileVersion);
            }

            // From here on, failures set only "error" (and in one case "result" to a message
            // string), so callers must check for "error" rather than rely on a numeric result.
            if (nResult != 0)
            {
                result["error"] = SR.GetString("Error_FolderNotFound");
                return;
            }
            if (string.IsNullOrEmpty(folderId) || string.IsNullOrEmpty(fileName) || fileVersion == null)
            {
                result["error"] = SR.GetString("FileTemplate_ParamsCannotBeNull");
                return;
            }
            string fileExt = Path.GetExtension(fileName).ToLower();//取扩展名

            //文件名英文不包含emoji表情
            Regex regex = new Regex(@"\p{Cs}");
            // \p{Cs} matches UTF-16 surrogate code units, so any character outside the Basic
            // Multilingual Plane, including most emoji, rejects the name.
            if (regex.IsMatch(fileName))
            {
                result["result"] = SR.GetString("Error_WrongFileNameFormat");
                return;
            }

            int nOverlayStrategy = 0;
            IList<EDoc2FileStorageInfo> fileInfos;

            // The new file reuses the template's stored content, so the template version must have
            // storage records. The region and storage of the first record decide where the new
            // file is registered.
            nResult = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVersion.File_VerId, out fileInfos);
            if ((fileInfos == null || fileInfos.Count == 0))
            {
                result["error"] = "未找到模板的文件存储信息";
                return;
            }
            int regionId = fileInfos[0].RegionId;
            int storageId = fileInfos[0].StorageId;
            if (WebsiteUtility.Instance.InstanceConfiguration.SecretEdition)
            {
                // In the secret edition, the user's security level is passed as the overlay
                // strategy argument; otherwise 0 is passed.
                nOverlayStrategy = user.SecLevel;
            }
            //创建文件名：
            IEDoc2File file = null;
            // The extension from Path.GetExtension, lower-cased, is passed along with its content
            // type, and the template's size becomes the new file's size; a name without a dot
            // gives an empty extension.
            nResult = WebsiteUtility.Instance.DocumentManagement.CreateFileFormTemplate(regionId, token, currentFolderId, fileVersion.File_Id, codeFuncPara, fileName, fileDesc, "", fileExt, GetContentType(fileExt), nOverlayStrategy, fileVersion.File_Size, false, ref file);
            string error = "";
            if (nResult != 0)
            {
                // Creation errors become a translated message through
                // TranslateCreateFileErrorCode, e.g. 610 becomes the duplicated-file-name text.
                error = TranslateCreateFileErrorCode(nResult);
                result["error"] = error;
                return;
            }
            try
            {
                int fileVerId = file.FileLastVerId;
                var fileInfo = fileInfos[0];
                // A storage record for the new file's latest version copies the template's storage
                // type, entity id, storage and platform. The new version therefore points at the
                // same stored entity as the template, under the new file name.
                EDoc2FileStorageInfo newFileInfo = new EDoc2FileStorageInfo()
                {
                    RegionId = regionId,
                    FileVerId = fileVerId,
                    FileStorageType = fileInfo.FileStorageType,
                    FileEntityId = fileInfo.FileEntityId,
                    StorageId = fileInfo.StorageId,
                    StoragePlatform = fileInfo.StoragePlatform,
                    FileName = fileName
                };
                WebsiteUtility.Instance.FDFSManagement.CreateFileStorageInfo(newFileInfo);
                result["folderId"] = file.ParentFolderId;
                result["fileId"] = file.FileId;
                result["wresult"] = 0;
                //文件新建完成
                WebsiteUtility.Instance.EDoc2FileVerManagement.NewComplete(token, regionId, true, fileVersion.File_Size, file, user);
                result["fileName"] = file.FileName;
                result["metadataStrategy"] = UpdateFileStart(token, file.ParentFolderId, file.FileId);
            }
            catch (Exception ex)
            {
                // Any exception after the file was created rolls the creation back through
                // UndoCreateFile, so a half-built file is not left behind, and the exception
                // message is returned as the error.
                WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(token, file.FileId);
                result["error"] = ex.Message;
            }
        }

        /// <summary>
        /// 修改文件名称
        /// </summary>
        /// <param name="result"></param>
        protected void CreateFileRename(System.Collections.Generic.Dictionary<string, object> result)
        {

            // fileId must be present and numeric. templateFileId may be missing, in which case
            // Convert.ToInt32 of a null string yields 0.
            var fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            string newfileName = (string)Context.Request.Form["fileName"];
            string remark = (string)Context.Request.Form["fileDesc"];
            var templateFileId = (string)Context.Request.Form["templateFileId"];// 文档模板Id
            var codeFuncPara = (string)Context.Request.Form["templateCfgXml"];  //生成编号字段的XML配置信息,如果不需要生成编号，修改名称时，这里请传空
            string fileName222 = newfileName;
            string templateCodeValue;
            // The generated code is inserted just before the last dot, e.g. "report.docx" with
            // code "-001" becomes "report-001.docx". A name without a dot is saved unchanged,
            // without the code.
            WebsiteUtility.Instance.DocumentManagement.GetFileTempCodeGenValue(GetTokenByCondition(), Convert.ToInt32(templateFileId), fileId, fileName222,
                codeFuncPara, out templateCodeValue);
            int index = fileName222.LastIndexOf(".");
            if (index != -1)
            {
                newfileName = fileName222.Substring(0, index) + templateCodeValue + fileName222.Substring(index, fileName222.Length - index);
            }
            var nResult = WebsiteUtility.Instance.DocumentManagement.RenameFile(GetTokenByCondition(), fileId, newfileName, remark);
            // Status 0 has no case in the translator, so on success "error" still receives the
            // default formatted text; callers must decide success from "result".
            string errorCode = TranslateCreateFileErrorCode(nResult);
            result["error"] = errorCode;
            result["result"] = nResult;
        }

        /// <summary>
        /// Maps a creation or rename status to a localized message key; the hex cases are ordinary
        /// numbers, e.g. 0x2BC is 700, 0x263 is 611 and 0x271 is 625.
        /// </summary>
        private string TranslateCreateFileErrorCode(int nResult)
        {
            string errorCode = "";
            switch (nResult)
            {
                case 0x2BC:
                    errorCode = SR.GetString("Error_CreateFileVersion");
                    break;

                case 5:
                    errorCode = SR.GetString("Error_CreateFileUnauthorized");
                    break;

                case 610:
                    errorCode = SR.GetString("Error_FileNameDuplicated");
                    break;

                case 0x326:
                    errorCode = SR.GetString("Error_FolderNameDuplicated");
                    break;

                case 0x321:
                    errorCode = SR.GetString("Error_FolderNotFound");
                    break;

                case 0x38B:
                    errorCode = SR.GetString("Error_StorageDirectoryNotMatched");
                    break;

                case 0x263:
                    errorCode = SR.GetString("Error_FileExtensionForbidden");
                    break;

                case 0x264:
                    errorCode = SR.GetString("Error_FileSpaceNotEnough");
                    break;

                case 0x269:
                    errorCode = SR.GetString("Error_FileSizeExceed");
                    break;

                case 0x26B:
                    errorCode = SR.GetString("Error_FileSizeExceedMaxFileSize");
                    break;

                case 0x26A:
                    errorCode = SR.GetString("Error_FileSizeExceedMaxSpace");
                    break;

                case 7:
                    errorCode = SR.GetString("Error_WrongFileNameFormat");
                    break;

                case 0x271:
                    errorCode = SR.GetString("Error_FileNameGlobalDuplicated");
                    break;

                case 0x259:
                    errorCode = SR.GetString("Error_FileIsNotError");
                    break;

                // Any unlisted status, such as 999, is passed as the format argument to the
                // Error_CreateFileError resource text.
                default:
                    errorCode = string.Format(SR.GetString("Error_CreateFileError"), nResult);
                    break;
            }
            return errorCode;
        }

        /// <summary>
        /// 获取任务执行进度
        /// </summary>
        /// <param name="result"></param>
        public void GetProgress(System.Collections.Generic.Dictionary<string, object> result)
        {
            string ptaskId = (string)Context.Request.Form["pTaskId"];
            string progress = "";//进度百分比
            // The percentage comes back as a string, and the status is sent under "nresult" rather
            // than "result".
            int nresul = WebsiteUtility.Instance.DocumentManagement.GetProgress(GetTokenByCondition(), ptaskId, out progress);
            result["nresult"] = nresul;
            result["progress"] = progress;
        }


        /// <summary>
        /// 取得文件预览后缀列表
        /// </summary>
        private void GetPreviewExtensions(System.Collections.Generic.Dictionary<string, object> result)
        {
            string[] exts = new string[0];
            // -1 is passed as the first argument, and an empty array is the starting value, so a
            // call that fills nothing yields an empty "exts" string; otherwise the extensions are
            // joined with commas, e.g. {"doc","pdf"} gives "doc,pdf".
            WebsiteUtility.Instance.DocumentManagement.GetPreviewExtensions(-1, ref exts);
            string res = string.Join(",", exts);
            result["exts"] = res;
        }
        protected void GetFolderBasicSet(System.Collections.Generic.Dictionary<string, object> result)
        {
            int folderId = 0;
            // A missing or non-numeric folderId returns with the dictionary untouched, without
            // even a "result" key.
            if (!int.TryParse((string)Context.Request.Form["folderId"], out folderId))
            {
                return;
            }

            IEDoc2Folder folder;
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folder);
            if (nResult == 0)
            {
                // The folder settings, upload types and code rule are added only when the folder
                // loads; the status is always set.
                Dictionary<string, object> dict = GetFolderDict(folder, GetTokenByCondition());
                dict["uploadTypes"] = GetUploadTypesDictList();
                result["folderSetInfo"] = dict;
                result["codeRule"] = GetFolderCodeRule(folderId);
            }

            result["result"] = nResult;


        }

        protected void ChangeFolderInfo(System.Collections.Generic.Dictionary<string, object> result)
        {
            int folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            string newfolderName = (string)Context.Request.Form["newName"];
            string folderDesc = (string)Context.Request.Form["remark"];
            string folderCode = (string)Context.Request.Form["folderCode"];
            int folderLevelId = Convert.ToInt32((string)Context.Request.Form["secretLevel"]);
            // Only the name, code, description and security level come from the request; the other
            // arguments are passed as fixed zeros and null.
            int nResult = WebsiteUtility.Instance.DocumentManagement.UpdateFolderInfo(GetTokenByCondition(), folderId, newfolderName, folderCode,
                folderDesc, 0, 0, 0, null, 0, folderLevelId, 0);
            result["result"] = nResult;
        }
        protected void ChangeFileName(System.Collections.Generic.Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            string newfileName = (string)Context.Request.Form["newName"];
            string remark = (string)Context.Request.Form["remark"];
            string fileCode = (string)Context.Request.Form["fileCode"];
            string effectiveTime = (string)Context.Request.Form["effectiveTime"];
            string expirationTime = (string)Context.Request.Form["expirationTime"];
            // The literal string "null" posted by the client is treated as level 0, as is an empty
            // value below.
            string levelId = Context.Request.Form["levelId"] == "null" ? "0" : Context.Request.Form["levelId"].ToString();

            // Without posted dates, the file is valid from 1900-01-01 and expires at
            // DateTime.MaxValue.Date, which is 9999-12-31.
            DateTime validDate = Convert.ToDateTime("1900-01-01");
            DateTime expireDate = DateTime.MaxValue.Date;
            int newSecLevel = Convert.ToInt32(levelId == "" ? "0" : levelId);
            if (!string.IsNullOrEmpty(effectiveTime))
            {
                validDate = Convert.ToDateTime(effectiveTime);
            }

            if (!string.IsNullOrEmpty(expirationTime))
            {
                expireDate = Convert.ToDateTime(expirationTime);
            }
            if (string.IsNullOrEmpty(remark))
            {
                remark = string.Empty;
            }



            //检测权限
            var user = WebsiteUtility.CurrentUserInfo;
            if (user == null)
            {
                result["result"] = 4;
                return;
            }
            var token = WebsiteUtility.CurrentUserToken;
            // Administrators skip the check; other users need bit 0x100 set in their file
            // permission or get 5. A failed permission lookup is not checked separately and is
            // judged by the bit alone.
            if (user.Role != UserRole.Administrator)
            {
                int permission;
                WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(token, fileId, out permission);
                if ((permission & 0x100) != 0x100)
                {
                    result["result"] = 5;
                    return;
                }
            }
            IEDoc2File file;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);

            // The update uses GetTokenByCondition() although the permission check above used
            // CurrentUserToken.
            int nResult = WebsiteUtility.Instance.DocumentManagement.UpdateFileInfo(GetTokenByCondition(), fileId, newfileName, fileCode, remark, newSecLevel, validDate, expireDate);
            result["result"] = nResult;
        }
        protected void ChangeFolderName(System.Collections.Generic.Dictionary<string, object> result)
        {
            int folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            string newFolderName = (string)Context.Request.Form["newName"];
            //检测权限
            var user = WebsiteUtility.CurrentUserInfo;
            if (user == null)
            {
                // The two early exits write "nResult", while the rename's own status goes to
                // "result", so the client must read both keys.
                result["nResult"] = 4;
                return;
            }
            var token = WebsiteUtility.CurrentUserToken;
            if (user.Role != UserRole.Administrator)
            {
                int permission;
                WebsiteUtility.Instance.DocumentManagement.GetFolderUserPermission(token, folderId, out permission);
                // Same rule as ChangeFileName: non-administrators need bit 0x100 in their folder
                // permission.
                if ((permission & 0x100) != 0x100)
                {
                    result["nResult"] = 5;
                    return;
                }
            }
            int nResult = WebsiteUtility.Instance.DocumentManagement.RenameFolder(GetTokenByCondition(), folderId, newFolderName);
            result["result"] = nResult;
        }

        protected void GetCurrentUser(System.Collections.Generic.Dictionary<string, object> result)
        {
            string browserPlatformStr = PageHelper.GetRequestValue("browserPlatform");
            // An absent browserPlatform becomes -1, while non-numeric text throws FormatException.
            int browserPlatform = string.IsNullOrEmpty(browserPlatformStr) ? -1 : Convert.ToInt32(browserPlatformStr);

            // With no current user the token is logged and 4 is returned; otherwise system, user
            // and product info are returned together with 0.
            if (WebsiteUtility.CurrentUser == null)
            {
                LogManager.Info("token:" + WebsiteUtility.CurrentUserToken + ",未找到用户");
                result["result"] = 4;
                return;
            }
            result["result"] = 0;
            result["systemInfo"] = new SystemManager().GetSystemInfoBasic(browserPlatform);
            Dictionary<string, object> userinfo = new OrgnizationManager().GetCurrentUserInfo();
            result["userInfo"] = userinfo;
            result["productInfo"] = new ProdMesManager().GetProdMesPage();
        }
        protected void GetUserByToken(System.Collections.Generic.Dictionary<string, object> result)
        {

            // Unlike GetCurrentUser, the user is resolved from a token passed in the request
            // rather than from the current session, and the user dictionary is built from that
            // user and token.
            string token = PageHelper.GetRequestValue("token");
            string browserPlatformStr = PageHelper.GetRequestValue("browserPlatform");
            int browserPlatform = string.IsNullOrEmpty(browserPlatformStr) ? -1 : Convert.ToInt32(browserPlatformStr);
            UserInfo user;
            var ret = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(token, out user, true);
            if (ret == 0)
            {
                result["result"] = 0;
                result["systemInfo"] = new SystemManager().GetSystemInfoBasic(browserPlatform);
                result["userInfo"] = UserUtils.GetUserExtDic(user, token);
                result["productInfo"] = new ProdMesManager().GetProdMesPage();
            }
            else
            {
                // Any failure from the token lookup is reported as 4, whatever code the lookup
                // returned.
                result["result"] = 4;
            }
        }
    }
}
