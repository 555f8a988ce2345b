using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using System.IO.Compression;
using Microsoft.Extensions.Primitives;

using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Website.Core.Utils;
namespace MelvoZa.Website.WebControls
{
    public class PublishManager : RichClientControl
    {

        /// <summary>
        /// 获取下载文件的MIME类型
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public string GetContentType(string ext)
        {
            string defaultMIMEType = "application/x-msdownload";//默认为下载
            return defaultMIMEType;
        }

        protected void GetFolderMiniPublishByCode(Dictionary<string, object> result)
        {
            int nResult = 0;
            string code = (string)Context.Request.Form["publishCode"];
            if (string.IsNullOrEmpty(code))
            {
                result["result"] = 1;
                return;
            }
            MelvoZa.Document.IEDoc2FolderMiniPublish miniPublish = null;

            nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderMiniPublishByCode(WebsiteUtility.CurrentUserToken, code, out miniPublish);
            if (nResult == 0)
            {
                Dictionary<string, object> publishInfo = new Dictionary<string, object>();
                publishInfo["code"] = miniPublish.PublishCode;
                publishInfo["defOpt"] = miniPublish.PublishDefaultOperation;
                publishInfo["listMode"] = miniPublish.PublishListMode;
                publishInfo["pageCount"] = miniPublish.PublishPageCount;
                publishInfo["viewMode"] = miniPublish.PublishViewMode;
                result["miniPublish"] = publishInfo;
            }
            result["result"] = nResult;
        }

        protected void CreateFolderMiniPublish(Dictionary<string, object> result)
        {

            int nResult = 0;
            string code = (string)Context.Request.Form["publishCode"];
            if (string.IsNullOrEmpty(code))
            {
                result["result"] = 1;
                return;
            }
            int publishDefOpt = Convert.ToInt32((string)Context.Request.Form["publishDefOpt"]);
            string publishListMode = (string)Context.Request.Form["publishListMode"];
            int publishPageCount = Convert.ToInt32(Context.Request.Form["publishPageCount"].ToString() == "" ? "0" : Context.Request.Form["publishPageCount"].ToString());
            int publishViewMode = Convert.ToInt32((string)Context.Request.Form["publishViewMode"]);

            nResult = WebsiteUtility.Instance.DocumentManagement.CreateFolderMiniPublish(WebsiteUtility.CurrentUserToken, code, publishDefOpt, publishListMode, publishPageCount, publishViewMode);

            result["result"] = nResult;
        }

        protected void ChangeFolderMiniPublish(Dictionary<string, object> result)
        {

            int nResult = 0;
            string code = (string)Context.Request.Form["publishCode"];
            if (string.IsNullOrEmpty(code))
            {
                result["result"] = 1;
                return;
            }
            int publishDefOpt = Convert.ToInt32((string)Context.Request.Form["publishDefOpt"]);
            string publishListMode = (string)Context.Request.Form["publishListMode"];
            int publishPageCount = Convert.ToInt32(Context.Request.Form["publishPageCount"].ToString() == "" ? "0" : Context.Request.Form["publishPageCount"].ToString());
            int publishViewMode = Convert.ToInt32((string)Context.Request.Form["publishViewMode"]);
            nResult = WebsiteUtility.Instance.DocumentManagement.ChangeFolderMiniPublish(WebsiteUtility.CurrentUserToken, code, publishDefOpt, publishListMode, publishPageCount, publishViewMode);

            result["result"] = nResult;
        }

        protected void CancelFolderMiniPublish(Dictionary<string, object> result)
        {
            int nResult = 0;
            string code = (string)Context.Request.Form["publishCode"];
            if (string.IsNullOrEmpty(code))
            {
                result["result"] = 1;
                return;
            }
            nResult = WebsiteUtility.Instance.DocumentManagement.CancelFolderMiniPublish(WebsiteUtility.CurrentUserToken, code);

            result["result"] = nResult;
        }

        protected void CreateFilePublish(Dictionary<string, object> result)
        {
            

            var form = Context.Request.Form;

            //文件ID
            var fileIdList = form["fileIdList"];
            DateTime endTime = DateTime.Parse((string)form["endTime"]);
            //发布名称
            var publishName = form["outpublishName"];
            var pwd = form["outpublishPwd"];
            var remark = form["outpublishRemark"];
            var authType = int.Parse((string)form["outpublishAuthType"]);
            var canDownload = bool.Parse((string)form["canDownload"]);
            var canEdit = bool.Parse((string)form["canEdit"]);
            var permission = WebsiteUtility.Instance.DocumentManagement.CalcOutpublishPerm(false, canDownload, canEdit);

            bool canpreviewTime = Convert.ToBoolean((string)form["canpreviewTime"]);
            int previewTimes = -1;
            if (canpreviewTime)
            {
                int.TryParse((string)form["previewTimes"], out previewTimes);
                if (previewTimes == 0)
                    previewTimes = -1;
            }
            bool canSetDownloadTime = bool.Parse((string)form["canSetDownloadTime"]);
            int downloadTime = -1;
            if (canSetDownloadTime)
            {
                downloadTime = int.Parse((string)form["downloadTime"]);
            }

            int nResult = 0;
            string token = WebsiteUtility.CurrentUserToken;


            string[] fIdsArray = fileIdList.ToString().Split(",").ToArray();
            int[] ids = new int[fIdsArray.Length];
            List<int> fileidlist = new List<int>();
            for (int i = 0; i < fIdsArray.Length; i++)
            {
                ids[i] = int.Parse(fIdsArray[i]);
                fileidlist.Add(ids[i]);
            }
            if (fileidlist.Count == 0)
            {
                result["result"] = 7; //文件名格式错误
                return;
            }
            if (publishName.ToString().Contains("%"))
            {
                publishName = System.Web.HttpUtility.UrlDecode(publishName);
            }

            int downloadMaximum = 0; //下载次数设置
            string code;
            nResult = WebsiteUtility.Instance.DocumentManagement.CreateFilePublish(token, fileidlist, endTime, (string)publishName, pwd, permission, authType, downloadMaximum, remark, downloadTime, previewTimes, out code);
            result["result"] = nResult;
            if(nResult==0)
            result["code"] = code;
        }

        protected void ChangeFilePublish(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;
            var code = (string)form["code"];
            var endTime = (string)form["endTime"];
            DateTime dt = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(endTime))
            {
                dt = Convert.ToDateTime(endTime);
            }

            var publishUrl = (string)form["publishUrl"];

            var name = (string)form["name"];
            var pwd = (string)Context.Request.Form["password"];
            var authType = Convert.ToInt32((string)form["authType"]);
            var remark = (string)form["remark"];

            var canDownload = bool.Parse((string)form["canDownload"]);
            var canEdit = bool.Parse((string)form["canEdit"]);
            var permission = WebsiteUtility.Instance.DocumentManagement.CalcOutpublishPerm(false, canDownload, canEdit);

            bool canpreviewTime = bool.Parse((string)form["canpreviewTime"]);
            int previewTimes = -1;
            if (canpreviewTime)
            {
                previewTimes = int.Parse((string)form["previewTimes"]);
            }
            bool canSetDownloadTime = bool.Parse((string)form["canSetDownloadTime"]);
            int downloadTime = -1;
            if (canSetDownloadTime)
            {
                downloadTime = int.Parse((string)form["downloadTime"]);
            }
            var token = WebsiteUtility.CurrentUserToken;
            int downloadMaximum = 0; //下载次数设置
            IEDoc2FilePublish record;
            int ar = 0;
            ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out record);
            if (ar == 0 && record != null)
            {
                ar = WebsiteUtility.Instance.DocumentManagement.ChangeFilePublish(token, code, dt, name, pwd, authType, permission, downloadMaximum, downloadTime, previewTimes, remark);
            }

            result["result"] = ar;
        }
        protected void ChangePublishDownloadTime(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;
            var fileid = (string)form["fileId"];
            var nResult = WebsiteUtility.Instance.DocumentManagement.ChangePublishFileDownloadTime(WebsiteUtility.CurrentUserToken, (string)form["code"], (string)form["publishType"], !string.IsNullOrEmpty(fileid) ? Convert.ToInt32(fileid) : -1);
            result["result"] = nResult;
            if (nResult == 1)
                result["content"] = "下载次数用完";
        }

        /// <summary>
        /// 本方法已过期，请改用CancelPublish
        /// </summary>
        /// <param name="result"></param>
        [Obsolete("此方法已弃用，请考虑使用CancelPublish")]
        protected void CancelFilePublish(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var publishCode = (string)Context.Request.Form["publishCode"];
            int nResult = 0;
            if (!string.IsNullOrEmpty(publishCode))
            {
                if (publishCode.IndexOf(',') > 0)
                {
                    foreach (var code in publishCode.Split(','))
                    {
                        nResult = WebsiteUtility.Instance.DocumentManagement.CancelFilePublish(token, code);
                    }
                }
                else
                {
                    nResult = WebsiteUtility.Instance.DocumentManagement.CancelFilePublish(token, publishCode);
                }
            }
            result["result"] = nResult;
        }
        /// <summary>
        /// 取消多文件和文件夹的发布
        /// </summary>
        /// <param name="result"></param>
        protected void CancelPublish(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            int nResult = 0;
            string fileCodeList = PageHelper.GetFormValue("fileCodeList");
            string folderCodeList = PageHelper.GetFormValue("folderCodeList");
            if (!string.IsNullOrEmpty(fileCodeList))
            {
                foreach (var code in fileCodeList.Split('|'))
                {
                    nResult = WebsiteUtility.Instance.DocumentManagement.CancelFilePublish(token, code);
                }
            }
            if (!string.IsNullOrEmpty(folderCodeList))
            {
                foreach (var code in folderCodeList.Split('|'))
                {
                    nResult = WebsiteUtility.Instance.DocumentManagement.CancelFolderPublish(token, code);
                }
            }
            result["result"] = nResult;
        }

        protected void GetFilePublish(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var code = (string)Context.Request.Form["code"];
            var fileId = (string)Context.Request.Form["fileId"];
            if (!string.IsNullOrEmpty(code))
            {
                MelvoZa.Document.IEDoc2FilePublish f;
                WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(code, out f);
                if (f != null)
                {
                    if (f.PublishAuthType == 2)
                    {

                        var pwd = WebsiteUtility.CurrentPublishPwe(code);
                        if (Cryptography.MD5Encode(f.Publish_Password).ToLower() != pwd)
                        {
                            //验证密码
                            result["result"] = 5;
                            return;
                        }
                    }

                }

            }

            if (!string.IsNullOrEmpty(fileId))
            {
                IEDoc2FilePublish publish = null;
                var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublishInfo(WebsiteUtility.CurrentUserToken, Int32.Parse(fileId), out publish);
                if (ar == 0)
                {
                    var d = new Dictionary<string, object>();
                    d["publishCode"] = publish.Publish_Code;
                    d["publishEndTime"] = publish.Publish_EndTime;
                    d["publishName"] = publish.Publish_Name;
                    d["publishPwd"] = publish.Publish_Password;
                    d["publishPermisson"] = publish.Publish_Permission;
                    d["userId"] = publish.UserId;
                    d["publishAuthType"] = publish.PublishAuthType;
                    d["publishState"] = publish.Publish_State;
                    d["publishRemark"] = publish.Publish_Remark;
                    var isOverDue = 0;
                    var endTime = publish.Publish_EndTime;
                    if (publish.Publish_EndTime.Date != DateTime.MaxValue.Date)
                    {
                        if (publish.Publish_EndTime.Date <= DateTime.Now.Date)
                        {
                            isOverDue = 1;
                        }
                    }
                    d["isOverDue"] = isOverDue;
                    var verifyCode = System.Guid.NewGuid().ToString("N");
                    WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, code, TimeSpan.FromMinutes(30));
                    d["verifyCode"] = verifyCode;
                    result["filePublish"] = d;
                }
                result["result"] = ar;
            }
            if (!string.IsNullOrEmpty(code))
            {
                IEDoc2FilePublish publish = null;
                var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out publish);
                if (ar == 0)
                {
                    var d = new Dictionary<string, object>();
                    d["publishCode"] = publish.Publish_Code;
                    d["publishEndTime"] = publish.Publish_EndTime;
                    d["publishName"] = publish.Publish_Name;
                    d["publishPermisson"] = publish.Publish_Permission;
                    d["userId"] = publish.UserId;
                    d["publishAuthType"] = publish.PublishAuthType;
                    d["publishState"] = publish.Publish_State;
                    d["publishRemark"] = publish.Publish_Remark;
                    var isOverDue = 0;
                    var endTime = publish.Publish_EndTime;
                    if (publish.Publish_EndTime.Date != DateTime.MaxValue.Date)
                    {
                        if (publish.Publish_EndTime.Date <= DateTime.Now.Date)
                        {
                            isOverDue = 1;
                        }
                    }
                    d["isOverDue"] = isOverDue;
                    var verifyCode = System.Guid.NewGuid().ToString("N");
                    WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, code, TimeSpan.FromMinutes(30));
                    d["verifyCode"] = verifyCode;
                    result["filePublish"] = d;
                }
                result["result"] = ar;
            }

        }
        protected Dictionary<string, object> GetFilePublishByCode()
        {

            var code = (string)Context.Request.Form["code"];
            if (code == null) return null;
            IEDoc2FilePublish publish = null;
            var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out publish);
            if (ar == 0 && publish != null)
            {
                var d = new Dictionary<string, object>()
                {
                    ["publishCode"] = publish.Publish_Code,
                    ["publishEndTime"] = publish.Publish_EndTime,
                    ["publishName"] = publish.Publish_Name,
                    ["publishPermisson"] = publish.Publish_Permission,
                    ["userId"] = publish.UserId,
                    ["publishAuthType"] = publish.PublishAuthType,
                    ["publishState"] = publish.Publish_State,
                    ["publishRemark"] = publish.Publish_Remark
                };
                var isOverDue = 0;
                var endTime = publish.Publish_EndTime;
                if (publish.Publish_EndTime.Date != DateTime.MaxValue.Date)
                {
                    if (publish.Publish_EndTime.Date <= DateTime.Now.Date)
                    {
                        isOverDue = 1;
                    }
                }
                d["isOverDue"] = isOverDue;
                var verifyCode = System.Guid.NewGuid().ToString("N");
                WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, code, TimeSpan.FromMinutes(30));
                d["verifyCode"] = verifyCode;
                return d;
            }
            return null;

        }

        /// <summary>
        /// 密码
        /// </summary>
        /// <param name="result"></param>
        protected void CheckPublishPassword(Dictionary<string, object> result)
        {
            var pwd = (string)Context.Request.Form["password"];
            var file_Id = (string)Context.Request.Form["fileId"];
            var forder_Id = (string)Context.Request.Form["folderId"];
            var ip = WebsiteUtility.UserHostAddress.Split(',').FirstOrDefault();

            string ipEncode = Cryptography.MD5Encode(ip);

            string cacheKey = "CheckPublishPwd_" + ipEncode;
            var tryTimesObj = lockCheckPublishPwdCacheManager.Get(cacheKey);
            var tryTimes = 0;
            if (tryTimesObj != null)
                Int32.TryParse(tryTimesObj.ToString(), out tryTimes);
            MelvoZa.Dto.Org.PasswordStrategy strategy;
            WebsiteUtility.Instance.SystemManagement.GetPasswordStrategy(out strategy);
            //尝试次数过多需要锁定并显示验证码
            if (strategy != null && strategy.AllowTryTimes > 0)
            {
                if (tryTimes >= strategy.AllowTryTimes)
                {
                    result["FilePublishPwdCheckResult"] = 2;
                    result["msg"] = "locked";//提示锁定消息
                    result["locktime"] = strategy.LockMinutes;
                    return;
                }
            }
            bool flag = false;
            //File
            if (!string.IsNullOrEmpty(file_Id))
            {
                IEDoc2FilePublish publish;
                var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublishInfo(WebsiteUtility.CurrentUserToken, Int32.Parse(file_Id), out publish);
                if (ar == 0)
                {
                    if (publish.Publish_Password == pwd)
                    {
                        result["FilePublishPwdCheckResult"] = 1;
                    }
                    else //密码错误
                    {
                        flag = true;
                    }
                }
            }
            //Folder
            if (!string.IsNullOrEmpty(forder_Id))
            {
                IEDoc2FolderPublish publish;
                var ar = WebsiteUtility.Instance.DocumentManagement.GetFolderPublishInfo(WebsiteUtility.CurrentUserToken, Int32.Parse(forder_Id), out publish);
                if (ar == 0)
                {
                    if (publish.Publish_Password == pwd)
                    {
                        result["FolderPublishPwdCheckResult"] = 1;
                    }
                    else //密码错误
                    {
                        flag = true;
                    }
                }
            }
            if (flag && strategy != null && strategy.AllowTryTimes > 0)
            {
                tryTimes++;
                lockCheckPublishPwdCacheManager.Add(cacheKey, tryTimes, new ExpirationCacheDependency(DateTime.Now.AddMinutes(strategy.LockMinutes)));
            }
            else if (!flag && (result.ContainsKey("FilePublishPwdCheckResult") || result.ContainsKey("FolderPublishPwdCheckResult")))
            {
                lockCheckPublishPwdCacheManager.Remove(cacheKey);
            }
        }

        protected void GetPublishAuthType(Dictionary<string, object> result)
        {
            var file_Id = (string)Context.Request.Form["fileId"];
            var forder_Id = (string)Context.Request.Form["folderId"];
            //File
            if (!string.IsNullOrEmpty(file_Id))
            {
                IEDoc2FilePublish publish;
                var currentUserToken = WebsiteUtility.CurrentUserToken;
                if (!string.IsNullOrEmpty(currentUserToken))
                {
                    var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublishInfo(currentUserToken, Int32.Parse(file_Id), out publish);
                    if (ar == 0)
                    {
                        result["FilePublishAuthType"] = publish.PublishAuthType;
                    }
                }
            }
            //Folder
            if (!string.IsNullOrEmpty(forder_Id))
            {
                IEDoc2FolderPublish publish;
                var currentUserToken = WebsiteUtility.CurrentUserToken;
                if (!string.IsNullOrEmpty(currentUserToken))
                {
                    var ar = WebsiteUtility.Instance.DocumentManagement.GetFolderPublishInfo(currentUserToken, Int32.Parse(forder_Id), out publish);
                    if (ar == 0)
                    {
                        result["FolderPublishAuthType"] = publish.PublishAuthType;
                    }
                }
            }

        }

        protected void GetPublishPwd(Dictionary<string, object> result) //设置发布访问密码
        {
            result["PublishPwd"] = System.Guid.NewGuid().ToString().Replace("-", "").Substring(0, 8).ToUpper();
        }

        protected void CreateFolderPublish(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;

            // 文件夹ID
            var folderIdList = form["folderIdList"];
            DateTime endTime = DateTime.Parse((string)form["endTime"]);
            var pwd = form["outpublishPwd"];
            var remark = form["outpublishRemark"];
            var authType = int.Parse((string)form["outpublishAuthType"]);
            var canDownload = bool.Parse((string)form["canDownload"]);
            var canEdit = bool.Parse((string)form["canEdit"]);
            var canUpload = bool.Parse((string)form["canUpload"]);
            var permission = WebsiteUtility.Instance.DocumentManagement.CalcOutpublishPerm(canUpload, canDownload, canEdit);
            bool canSetDownloadTime = bool.Parse((string)form["canSetDownloadTime"]);
            int downloadTime = -1;
            if (canSetDownloadTime)
            {
                downloadTime = int.Parse((string)form["downloadTime"]);
            }
            var downloadMaximum = 0; //下载次数设置
            var nResult = 0;

            var token = WebsiteUtility.CurrentUserToken;
            var isMail = false;
            var fromEmail = string.Empty;
            var fromEmailSender = string.Empty;
            string[] fIdsArray = folderIdList.ToString().Split(",").ToArray();
            int[] ids = new int[fIdsArray.Length];
            for (int i = 0; i < fIdsArray.Length; i++)
            {
                ids[i] = int.Parse(fIdsArray[i]);
            }
            int folderId = ids[0];
            string code;
            nResult = WebsiteUtility.Instance.DocumentManagement.CreateFolderPublish(token, folderId, endTime, "", pwd, permission, isMail, fromEmail, fromEmailSender, authType, downloadMaximum, remark, downloadTime, out code);
            result["result"] = nResult;
            if (nResult == 0)
                result["code"] = code;
        }

        protected void ChangeFolderPublish(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;
            var code = (string)form["code"];
            var endTime = (string)form["endTime"];
            DateTime dt = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(endTime))
            {
                dt = Convert.ToDateTime(endTime);
            }

            IEDoc2FilePublish record;
            var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out record);
            var name = (string)form["name"];
            var pwd = (string)form["password"];
            var publishUrl = (string)form["publishUrl"];
            var canDownload = bool.Parse((string)form["canDownload"]);
            var canEdit = bool.Parse((string)form["canEdit"]);
            var canUpload = bool.Parse((string)form["canUpload"]);
            var permission = WebsiteUtility.Instance.DocumentManagement.CalcOutpublishPerm(canUpload, canDownload, canEdit);
            bool canSetDownloadTime = bool.Parse((string)form["canSetDownloadTime"]);
            int downloadTime = -1;
            if (canSetDownloadTime)
            {
                downloadTime = int.Parse((string)form["downloadTime"]);
            }

            var token = WebsiteUtility.CurrentUserToken;
            var authType = Convert.ToInt32((string)form["authType"]);
            var isMail = false;
            var email = string.Empty;
            var changeFromMail = string.Empty;
            var remark = (string)form["remark"];
            var publishState = 0;
            int.TryParse((string)form["publishState"], out publishState);
            if (ar == 0 && record != null)
            {
                ar = WebsiteUtility.Instance.DocumentManagement.ChangeFolderPublish(token, record.FolderId, code, dt, name, pwd, permission, isMail, email, authType, changeFromMail, publishState, downloadTime, remark);
            }
            result["result"] = ar;
            result["publishState"] = publishState;

        }

        /// <summary>
        /// 本方法已过期，请改用CancelPublish
        /// </summary>
        /// <param name="result"></param>
        [Obsolete("此方法已弃用，请考虑使用CancelPublish")]
        protected void CancelFolderPublish(Dictionary<string, object> result)
        {
            var rs = -1;
            var token = WebsiteUtility.CurrentUserToken;
            var publishCode = (string)Context.Request.Form["publishCode"];
            if (!string.IsNullOrEmpty(publishCode))
            {
                if (publishCode.IndexOf(',') > 0)
                {
                    foreach (var code in publishCode.Split(','))
                    {
                        rs = WebsiteUtility.Instance.DocumentManagement.CancelFolderPublish(token, code);
                    }
                }
                else
                {
                    rs = WebsiteUtility.Instance.DocumentManagement.CancelFolderPublish(token, publishCode);
                }
            }
            result["result"] = rs;
        }

        protected void GetFolderPublish(Dictionary<string, object> result)
        {
            var token = WebsiteUtility.CurrentUserToken;
            var folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            IEDoc2FolderPublish publishInfo = null;
            var ar = WebsiteUtility.Instance.DocumentManagement.GetFolderPublishInfo(token, folderId, out publishInfo);
            if (ar == 0)
            {
                var d = new Dictionary<string, object>();
                d["publishCode"] = publishInfo.Publish_Code;
                d["folderId"] = publishInfo.FolderId;
                d["publishEndTime"] = publishInfo.Publish_EndTime;
                d["publishName"] = publishInfo.Publish_Name;
                d["publishPwd"] = publishInfo.Publish_Password;
                d["publishPermisson"] = publishInfo.Publish_Permission;
                d["userId"] = publishInfo.UserId;
                d["publish_Recursive"] = publishInfo.Publish_Recursive;
                d["publish_ResfuseFileIds"] = publishInfo.Publish_RefuseFileIds;
                d["publish_RefuseFolderIds"] = publishInfo.Publish_RefuseFolderIds;
                d["publishAuthType"] = publishInfo.PublishAuthType;
                d["publishState"] = publishInfo.Publish_State;
                d["publishRemark"] = publishInfo.Publish_Remark;
                var isOverDue = 0;
                var endTime = publishInfo.Publish_EndTime;
                if (publishInfo.Publish_EndTime.Date != DateTime.MaxValue.Date)
                {
                    if (publishInfo.Publish_EndTime.Date <= DateTime.Now.Date)
                    {
                        isOverDue = 1;
                    }
                }
                d["isOverDue"] = isOverDue;
                var verifyCode = System.Guid.NewGuid().ToString("N");
                WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, WebsiteUtility.UserHostAddress, TimeSpan.FromMinutes(30));
                d["verifyCode"] = verifyCode;
                result["folderPublish"] = d;
            }
            result["result"] = ar;
        }

        protected Dictionary<string, object> GetFolderPublishByCode()
        {

            var code = (string)Context.Request.Form["code"];
            if (code == null) return null;
            IEDoc2FilePublish publishInfo = null;
            var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out publishInfo);
            if (ar == 0 && publishInfo != null)
            {
                var d = new Dictionary<string, object>()
                {
                    ["publishCode"] = code,
                    ["folderId"] = publishInfo.FolderId,
                    ["publishEndTime"] = publishInfo.Publish_EndTime,
                    ["publishName"] = publishInfo.Publish_Name,
                    ["publishPermisson"] = publishInfo.Publish_Permission,
                    ["userId"] = publishInfo.UserId,
                    ["publish_Recursive"] = publishInfo.Publish_Recursive,
                    ["publish_ResfuseFileIds"] = publishInfo.Publish_RefuseFileIds,
                    ["publish_RefuseFolderIds"] = publishInfo.Publish_RefuseFolderIds,
                    ["publishState"] = publishInfo.Publish_State,
                    ["publishRemark"] = publishInfo.Publish_Remark
                };
                var isOverDue = 0;
                var endTime = publishInfo.Publish_EndTime;
                if (publishInfo.Publish_EndTime.Date != DateTime.MaxValue.Date)
                {
                    if (publishInfo.Publish_EndTime.Date <= DateTime.Now.Date)
                    {
                        isOverDue = 1;
                    }
                }
                d["isOverDue"] = isOverDue;
                var verifyCode = System.Guid.NewGuid().ToString("N");
                WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, WebsiteUtility.UserHostAddress, TimeSpan.FromMinutes(30));
                d["verifyCode"] = verifyCode;
                return d;
            }

            return null;
        }
        /// <summary>
        /// 删除目录下边的文件
        /// </summary>
        /// <param name="dir">库录完整路径</param>
        private void DeleteFolder(string dir)
        {
            try
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        //直接当文件处理
                        FileInfo fi = new FileInfo(d);
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        //判断文件
                        if (fi.CreationTime <= DateTime.Now.AddMinutes(-60))
                        {
                            //确定文件已经存在所述时间至少一小时
                            File.Delete(d);
                        }
                    }
                    else
                    {
                        DeleteFolder(d);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private string TranslateCreateFileErrorCode(int nResult)
        {
            string info = "";

            switch (nResult)
            {
                case 700:
                    info = SR.GetString("Error_CreateFileVersion");
                    break;
                case 5:
                    info = SR.GetString("Error_CreateFileUnauthorized");
                    break;
                case 610:
                    info = SR.GetString("Error_FileNameDuplicated");
                    break;
                case 806:
                    info = SR.GetString("Error_FolderNameDuplicated");
                    break;
                case 801:
                    info = SR.GetString("Error_FolderNotFound");
                    break;
                case 907:
                    info = SR.GetString("Error_StorageDirectoryNotMatched");
                    break;
                case 611:
                    info = SR.GetString("Error_FileExtensionForbidden");
                    break;
                case 612:
                    info = SR.GetString("Error_FileSpaceNotEnough");
                    break;
                case 617:
                    info = SR.GetString("Error_FileSizeExceed");
                    break;
                case 619:
                    info = SR.GetString("Error_FileSizeExceedMaxFileSize");
                    break;
                case 618:
                    info = SR.GetString("Error_FileSizeExceedMaxSpace");
                    break;
                case 7:
                    info = SR.GetString("Error_WrongFileNameFormat");
                    break;
                default:
                    info = string.Format(SR.GetString("Error_CreateFileError"), nResult);
                    break;
            }
            return info;
        }

        /// <summary>
        /// 通过发布分享链接 输入密码访问
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected void CheckPublishPasswordByCode(Dictionary<string, object> result)
        {
            var code = (string)Context.Request.Form["code"];
            var emailCode = (string)Context.Request.Form["EmailCode"];
            string pwd = (string)Context.Request.Form["password"];

            result["result"] = 1;
            var ip = WebsiteUtility.UserHostAddress.Split(',').FirstOrDefault();

            string ipEncode = Cryptography.MD5Encode(ip);
            string cacheKey = "CheckPublishPwd_" + (string.IsNullOrEmpty(emailCode) ? code : string.Empty) + "_" + emailCode + "_" + ipEncode;
            var tryTimesObj = lockCheckPublishPwdCacheManager.Get(cacheKey);
            var tryTimes = 0;
            if (tryTimesObj != null)
                Int32.TryParse(tryTimesObj.ToString(), out tryTimes);
            MelvoZa.Dto.Org.PasswordStrategy strategy;
            WebsiteUtility.Instance.SystemManagement.GetPasswordStrategy(out strategy);
            //尝试次数过多需要锁定并显示验证码
            if (strategy != null && strategy.AllowTryTimes > 0)
            {
                if (tryTimes >= strategy.AllowTryTimes)
                {
                    result["result"] = 2;
                    result["msg"] = "locked";//提示锁定消息
                    result["locktime"] = strategy.LockMinutes;
                    return;
                }
            }
            bool flag = false;
            if (!string.IsNullOrEmpty(emailCode))
            {
                result["code"] = emailCode;
                result["isMail"] = true;
                result["fileId"] = Context.Request.Form["fileId"];
                MelvoZa.Mail.SendFileMailMessage fileInfo;
                WebsiteUtility.Instance.MailManagement.GetFileEmailInfoByCode(WebsiteUtility.CurrentUserToken, emailCode, out fileInfo);
                if (fileInfo != null && Cryptography.MD5Encode(pwd) == fileInfo.MailPassword)
                {
                    result["result"] = 0;
                    result["pwd"] = pwd;
                }
                else
                {
                    flag = true;
                }
            }
            else if (!string.IsNullOrEmpty(pwd) && !string.IsNullOrEmpty(code))
            {
                IEDoc2FolderPublish folderPublish;
                WebsiteUtility.Instance.DocumentManagement.GetFolderPublisInfoByCode(code, out folderPublish);
                if (folderPublish != null)
                {

                    if (pwd == folderPublish.Publish_Password)
                    {
                        result["result"] = 0;
                        result["code"] = code;
                        result["pwd"] = Cryptography.MD5Encode(string.Format("{0}{1}", pwd, code));
                    }
                    else
                    {
                        flag = true;
                    }
                }
                else
                {
                    IEDoc2FilePublish filePublish;
                    WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out filePublish);
                    if (filePublish != null)
                    {
                        if (pwd == filePublish.Publish_Password)
                        {
                            result["result"] = 0;
                            result["code"] = code;
                            result["pwd"] = Cryptography.MD5Encode(string.Format("{0}{1}", pwd, code));
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                }

            }
            if (flag && strategy != null && strategy.AllowTryTimes > 0)
            {
                tryTimes++;
                lockCheckPublishPwdCacheManager.Add(cacheKey, tryTimes, new ExpirationCacheDependency(DateTime.Now.AddMinutes(strategy.LockMinutes)));
            }
            else
            {
                lockCheckPublishPwdCacheManager.Remove(cacheKey);
            }
        }

        protected MelvoZa.Common.Cache.EDoc2CacheManager lockCheckPublishPwdCacheManager = new MelvoZa.Common.Cache.EDoc2CacheManager(new CacheConfig { CacheName = "lockCheckPublishPwdCacheManager", Appendonly = true });



        /// <summary>
        /// 通过发布分享链接 访问
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected void GetPublishInfoByCode(Dictionary<string, object> result)
        {
            var code = (string)Context.Request.Form["code"];
            var pwd = string.Empty;
            result["result"] = 0;
            if (!string.IsNullOrEmpty(code))
            {
                IEDoc2FilePublish filePublish;
                var ar = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out filePublish);
                if (ar != 0)
                {
                    result["result"] = ar;
                    return;
                }
                if (filePublish != null)
                {
                    if (filePublish.PublishAuthType == 2)
                    {

                        var pwd2 = WebsiteUtility.CurrentPublishPwe(code);
                        if (Cryptography.MD5Encode(filePublish.Publish_Password).ToLower() != pwd2)
                        {
                            //验证密码
                            result["result"] = 5;
                            return;
                        }
                    }
                }

                //确定分享的类型 文件或文件夹
                if (filePublish != null && filePublish.Publish_DocType == 1)
                {
                    result["authType"] = filePublish.PublishAuthType;
                    result["publishFolderId"] = filePublish.FolderId;

                    List<int> fileIdList = new List<int>();
                    try
                    {
                        List<IEDoc2FileSimple> fileList = null;
                        WebsiteUtility.Instance.EDoc2Managers.EDoc2FileManager.GetNewFileList(filePublish.FolderId, out fileList);
                        if (fileList != null && fileList.Count > 0)
                        {
                            fileList.ForEach(entity =>
                            {
                                fileIdList.Add(entity.FileId);
                            });

                        }
                    }
                    catch { }
                    result["fileIdList"] = fileIdList;
                    result["publishBeginTime"] = filePublish.Publish_BeginTime;
                    result["publishCode"] = filePublish.Publish_Code;
                    result["publishEndTime"] = filePublish.Publish_EndTime;
                    result["publishPermission"] = filePublish.Publish_Permission;
                    result["publishRemark"] = filePublish.Publish_Remark;
                    result["publishState"] = filePublish.Publish_State;
                    result["publishName"] = filePublish.Publish_Name;
                    result["publishUserId"] = filePublish.UserId;
                    result["publishUserName"] = filePublish.UserName;
                    result["publishUserFace"] = "";

                    result["publishType"] = "folder";
                    result["publishExpired"] = 1;
                    result["publishDownTime"] = filePublish.Publish_DownLoadTime;
                    if (Convert.ToDateTime(filePublish.Publish_EndTime) > System.DateTime.Now || Convert.ToDateTime(filePublish.Publish_EndTime).Ticks == 0)
                    {
                        result["publishExpired"] = 0;
                    }
                }
                else if (filePublish != null && filePublish.Publish_DocType == 2)
                {
                    result["authType"] = filePublish.PublishAuthType;
                    result["publishFolderId"] = filePublish.FolderId;

                    List<int> fileIdList = new List<int>();
                    try
                    {
                        List<IEDoc2FilePublishDetail> files = null;
                        string code2 = code;
                        WebsiteUtility.Instance.DocumentManagement.GetPublishFilesByCode(code2, out files);
                        if (files != null && files.Count > 0)
                        {
                            files.ForEach(entity =>
                            {
                                fileIdList.Add(entity.FileId);
                            });

                        }
                    }
                    catch { }
                    result["fileIdList"] = fileIdList;
                    result["publishBeginTime"] = filePublish.Publish_BeginTime;
                    result["publishCode"] = filePublish.Publish_Code;
                    result["publishEndTime"] = filePublish.Publish_EndTime;
                    result["publishPermission"] = filePublish.Publish_Permission;
                    result["publishRemark"] = filePublish.Publish_Remark;
                    result["publishState"] = filePublish.Publish_State;
                    result["publishName"] = filePublish.Publish_Name;
                    result["publishUserId"] = filePublish.UserId;
                    result["publishUserName"] = filePublish.UserName;
                    result["publishUserFace"] = "";

                    result["publishType"] = "file";
                    result["publishExpired"] = 1;
                    result["publishDownTime"] = filePublish.Publish_DownLoadTime;
                    if (Convert.ToDateTime(filePublish.Publish_EndTime) > System.DateTime.Now || Convert.ToDateTime(filePublish.Publish_EndTime).Ticks == 0)
                    {
                        result["publishExpired"] = 0;
                    }
                }
                else
                {
                    IEDoc2FilePublish record = null;
                    string code2 = code;
                    WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code2, out record);

                    if (record != null)
                    {
                        var basicInfo = OrgServiceFactory.UserService.GetBasicInfo(record.UserId);
                        result["authType"] = record.PublishAuthType;
                        result["publishBeginTime"] = record.Publish_BeginTime;
                        result["publishCode"] = record.Publish_Code;
                        result["publishEndTime"] = record.Publish_EndTime;
                        result["publishPermission"] = record.Publish_Permission;
                        result["publishRemark"] = record.Publish_Remark;
                        result["publishState"] = record.Publish_State;
                        result["publishName"] = record.Publish_Name;
                        result["publishUserId"] = record.UserId;
                        result["publishUserName"] = basicInfo == null ? "" : basicInfo.Name;
                        result["publishUserFace"] = "";
                        result["publishType"] = "file";
                        result["publishExpired"] = 1;
                        result["publishDownTime"] = record.Publish_DownLoadTime;
                        if (Convert.ToDateTime(record.Publish_EndTime) > System.DateTime.Now || Convert.ToDateTime(record.Publish_EndTime).Ticks == 0)
                        {
                            result["publishExpired"] = 0;
                        }
                    }
                }


                bool compressed = false;
                bool.TryParse((string)Context.Request.Form["compressed"], out compressed);
                if (compressed)
                {
                    int fileId = 0;
                    Int32.TryParse((string)Context.Request.Form["fileId"], out fileId);
                    IEDoc2File file;
                    if (WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file) == 0 && file != null)
                    {
                        int parentFolderId = Convert.ToInt32(file.FilePath.Split("\\", StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                        IEDoc2Folder f;
                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(parentFolderId, out f);
                        if (f != null && !string.IsNullOrWhiteSpace(file.FileRemark) && file.FileRemark.StartsWith("_$&compr_essed&$=") && parentFolderId == 6)
                        {
                            IEDoc2Folder parentDoc;
                            WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out parentDoc);
                            if (parentDoc != null && parentDoc.FolderCode.Contains("_$&compr_essed&$=", StringComparison.OrdinalIgnoreCase))
                            {
                                var key = parentDoc.FolderName.Split('_');
                                int hiberanteFileId = Convert.ToInt32(key[0]);
                                int hiberanteFileVerId = Convert.ToInt32(key[1]);
                                compressed = true;
                                result["compressedFileId"] = hiberanteFileId;
                                result["compressedFileVerId"] = hiberanteFileVerId;
                                result["isViewCompressed"] = compressed;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 通过发布分享链接 访问 获取选中的基本信息
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected void GetPublishBasicInfoByCode(Dictionary<string, object> result)
        {
            var code = (string)Context.Request.Form["code"];
            var pwd = string.Empty;
            if (!string.IsNullOrEmpty(code))
            {
                IEDoc2FilePublish record = null;
                string code2 = code;
                WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code2, out record);
                if (record != null && record.Publish_DocType == 1)
                {
                    var basicInfo = OrgServiceFactory.UserService.GetBasicInfo(record.UserId);

                    result["authType"] = record.PublishAuthType;
                    result["publishUserId"] = record.UserId;
                    result["publishUserName"] = basicInfo == null ? "" : basicInfo.Name;

                    result["publishExpired"] = 1;
                    if (Convert.ToDateTime(record.Publish_EndTime) > System.DateTime.Now || Convert.ToDateTime(record.Publish_EndTime).Ticks == 0)
                    {
                        result["publishExpired"] = 0;
                    }
                }
                else if (record != null && record.Publish_DocType == 2)
                {
                    var basicInfo = OrgServiceFactory.UserService.GetBasicInfo(record.UserId);

                    result["authType"] = record.PublishAuthType;
                    result["publishUserId"] = record.UserId;
                    result["publishUserName"] = basicInfo == null ? "" : basicInfo.Name;

                    result["publishExpired"] = 1;
                    if (Convert.ToDateTime(record.Publish_EndTime) > System.DateTime.Now || Convert.ToDateTime(record.Publish_EndTime).Ticks == 0)
                    {
                        result["publishExpired"] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 文件发布时检查上级文件夹中是否包含文件
        /// </summary>
        /// <param name="result"></param>
        protected void CheckFileIsInFolderPublish(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;
            var code = (string)form["code"];
            var fileId = (string)form["fileId"];

            IEDoc2FilePublish record = null;
            WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out record);
            if (record != null)
            {
                PublishHelper.GetTokenByPublishCode(code);
                var parentFolderId = record.FolderId;
                //获取文件夹的信息
                IEDoc2Folder parentFolder;
                WebsiteUtility.Instance.DocumentManagement.GetFolderById(parentFolderId, out parentFolder);
                IEDoc2File file;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(Int32.Parse(fileId), out file);
                var isCheckPass = file.FilePath.IndexOf(parentFolder.FolderPath) > -1;
                result["isCheckPass"] = isCheckPass;
            }
        }

        /// <summary>
        /// 获取登录界面背景图路径
        /// </summary>
        /// <param name="result"></param>
        protected void GetLoginBackground(Dictionary<string, object> result)
        {
            result["loginBackground"] = WebsiteUtility.GetLoginBackground("zh-cn");
        }

        /// <summary>
        /// 根据请求的提交参数获取Token（查询字符串、Form或者Cookies）
        /// </summary>
        /// <returns></returns>
        private string GetTokenByCondition()
        {
            var form = Context.Request.Form;
            StringValues fieldparentId = form["code"];

            string token = string.Empty;
            int iRes1 = 0;
            if (!Int32.TryParse(fieldparentId, out iRes1))
            {
                if (!string.IsNullOrEmpty(fieldparentId))
                {
                    //发布页面调用
                    token = PublishHelper.GetTokenByPublishCode(fieldparentId); //发布密文
                }
            }

            //非发布页面调用
            if (string.IsNullOrEmpty(token))
            {
                token = WebsiteUtility.CurrentUserToken;
            }
            return token;
        }

        /// <summary>
        /// 设置清理上传文件临时目录是否启用
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> SetPublishClearEnable(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;

            bool ClearPublishEnable = Convert.ToBoolean((string)form["ClearPublishEnable"]);

            WebsiteUtility.Instance.SystemManagement.SetConfigValue(this.GetTokenByCondition(), "ClearPublishEnable", ClearPublishEnable.ToString(), true); //更新资料库配置信息
            result["result"] = 0;
            return result;

        }

        /// <summary>
        /// 设置清理上传文件临时目录的周期(每天、每周、每月)
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> SetPublishCycle(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;

            int clearpublishcycle = Convert.ToInt32((string)form["PublishCycle"]);
            if (!new int[] { 0, 1, 2, 3 }.Contains(clearpublishcycle))
            {
                result["result"] = 11;
                return result;
            }

            WebsiteUtility.Instance.SystemManagement.SetConfigValue(this.GetTokenByCondition(), "ClearPublishCycle", clearpublishcycle.ToString(), true); //更新资料库配置信息
            result["result"] = 0;

            result["nextHandletime"] = WebsiteUtility.GetNextHandleTime(clearpublishcycle);
            return result;
        }

        /// <summary>
        /// 设置清理上传文件的过期时间(天)
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> SetClearPublishExpireDay(Dictionary<string, object> result)
        {
            var form = Context.Request.Form;

            int clearpublishexpireday = Convert.ToInt32((string)form["ClearPublishExpireDay"]);

            WebsiteUtility.Instance.SystemManagement.SetConfigValue(this.GetTokenByCondition(), "ClearPublishExpireDay", clearpublishexpireday.ToString(), true); //更新资料库配置信息
            result["result"] = 0;
            return result;
        }

        /// <summary>
        /// 设置获取清理上传文件的过期时间,清理周期
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetClearPublishCycle(Dictionary<string, object> result)
        {
            result["ClearPublishEnable"] = WebsiteUtility.InstanceConfig.ClearPublishEnable;
            result["ClearPublishExpireDay"] = WebsiteUtility.InstanceConfig.ClearPublishExpireDay;
            result["PublishCycle"] = WebsiteUtility.InstanceConfig.ClearPublishCycle;
            result["nextHandletime"] = WebsiteUtility.GetNextHandleTime(WebsiteUtility.InstanceConfig.ClearPublishCycle);
            result["result"] = 0;
            return result;
        }


        /// <summary>
        /// 清理发布过期文件资料[文件，文件夹]
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> ClearPublishRecord(Dictionary<string, object> result)
        {
            if (WebsiteUtility.InstanceConfig.ClearPublishEnable)
            {
                int clearpublishexpireday = WebsiteUtility.InstanceConfig.ClearPublishExpireDay;
                WebsiteUtility.Instance.DocumentManagement.ClearExpireFublishFolder(WebsiteUtility.CurrentUserToken, clearpublishexpireday);
                WebsiteUtility.Instance.DocumentManagement.ClearExpireFublishFile(WebsiteUtility.CurrentUserToken, clearpublishexpireday);
            }
            result["result"] = 0;
            return result;
        }

    }
}
