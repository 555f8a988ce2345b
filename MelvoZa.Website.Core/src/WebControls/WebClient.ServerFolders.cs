using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Primitives;
using MelvoZa.Common;
using MelvoZa.Common.HttpRequest;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.ESProvider.Dto;
using MelvoZa.ESProvider.File;
using MelvoZa.MetaData;
using MelvoZa.Package.Log;
using MelvoZa.Team;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        private void FilesMetadataMaintenance(Dictionary<string, object> result)
        {
            string fileIds = Convert.ToString(Context.Request.Form["fileIds"]);
            bool isMetadataMaintenance = Convert.ToBoolean((string)Context.Request.Form["isMetadataMaintenance"]);
            string token = WebsiteUtility.CurrentUserToken;

            if (!String.IsNullOrEmpty(fileIds))
            {
                string[] fileArray = fileIds.Split(",");
                for (int i = 0; i < fileArray.Length; i++)
                {
                    int ret = WebsiteUtility.Instance.EDoc2FileManagement.fileMetadataMaintenance(token, Convert.ToInt32(fileArray[i]), isMetadataMaintenance);
                    if (ret != (int)Constants.ReturnValue.RETURN_OK)
                    {
                        result["result"] = ret;
                        break;
                    }
                    result["result"] = ret;
                }
            }
        }

        private void GetFolderSizeChildCount(Dictionary<string, object> result)
        {
            int folderId;
            int.TryParse(((string)Context.Request.Form["folderId"]), out folderId);

            bool recalculate = PageHelper.GetFormValue("recalculate", false);
            IFolderSizeChildCacheEntity folderSizeChild;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(folderId, out folderSizeChild, recalculate);
            if (ret == (int)Constants.ReturnValue.RETURN_OK && folderSizeChild != null)
            {
                WebsiteUtility.Instance.DocumentManagement.SetFolderSize(folderId, folderSizeChild);
                result["folderSize"] = folderSizeChild.FolderSize;
                result["childFolders"] = folderSizeChild.ChildFolders;
                result["childFiles"] = folderSizeChild.ChildFiles;
                result["childFolderCurr"] = folderSizeChild.ChildFolderCurr;
                result["childFileCurr"] = folderSizeChild.ChildFileCurr;

            }
            result["result"] = ret;
        }

        private void GetDeleteFolderSizeChildCount(Dictionary<string, object> result)
        {
            int folderId;
            int.TryParse(((string)Context.Request.Form["folderId"]), out folderId);

            StringValues path =  Context.Request.Form["path"];

            IFolderSizeChildCacheEntity folderSizeChild;
            int ret=0;
            if (!String.IsNullOrEmpty(path))
            {
                ret = WebsiteUtility.Instance.DocumentManagement.GetDeleteFolderSizeChildCountByPath(GetTokenByCondition(), path, out folderSizeChild);
            }
            else
            {
                ret = WebsiteUtility.Instance.DocumentManagement.GetDeleteFolderSizeChildCount(GetTokenByCondition(), folderId, out folderSizeChild);
            }

            result["result"] = ret;
            if (folderSizeChild != null)
            {
                result["folderSize"] = folderSizeChild.FolderSize;
                result["childFolders"] = folderSizeChild.ChildFolders;
                result["childFiles"] = folderSizeChild.ChildFiles;
            }
        }

        /// <summary>
        /// 从服务器加载指定用户的文件夹目录树
        /// </summary>
        /// <param name="result"></param>
        protected void LoadServerChildrenByUserId(Dictionary<string, object> result)
        {
            int folderId;
            if (!int.TryParse(((string)Context.Request.Form["folderId"]), out folderId))
            {
                return;
            }

            int userId;
            if (!int.TryParse(((string)Context.Request.Form["userId"]), out userId))
            {
                return;
            }

            string targetToken;
            string instanceServer = System.Configuration.ConfigurationManager.AppSettings["MelvoZa.instanceTargetServer"].ToString();
            int currUserId;
            WebsiteUtility.Instance.LogManagement.GetCurUserId(GetTokenByCondition(), out currUserId);
            BasicInfo userInfo = OrgServiceFactory.UserService.GetBasicInfo(currUserId);
            WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(userInfo.Account, instanceServer, ImpersonateHelper.GetAccessToken(), out targetToken);

            List<IEDoc2Folder> folders;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetChildFolderListByUserId(targetToken, folderId, userId, out folders);
            if (ret != (int)Constants.ReturnValue.RETURN_OK)
            {
                result["result"] = ret;
                return;
            }

            List<Dictionary<string, object>> childFolders = new List<Dictionary<string, object>>();
            foreach (IEDoc2Folder folder in folders)
            {
                childFolders.Add(GetServerFolderDict(folder, targetToken));
            }

            result["folders"] = childFolders;
            result["result"] = ret;
        }

        /// <summary>
        /// 文件夹信息查询
        /// </summary>
        /// <param name="result"></param>
        protected void GetServerFolderBasicSet(Dictionary<string, object> result)
        {
            try
            {
                int folderId = 0;
                if (!int.TryParse(((string)Context.Request.Form["folderId"]), out folderId))
                {
                    return;
                }

                IEDoc2Folder folder;
                string targetToken;
                string instanceServer = System.Configuration.ConfigurationManager.AppSettings["MelvoZa.instanceTargetServer"].ToString();
                int currUserId;
                WebsiteUtility.Instance.LogManagement.GetCurUserId(GetTokenByCondition(), out currUserId);
                BasicInfo userInfo = OrgServiceFactory.UserService.GetBasicInfo(currUserId);
                WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(userInfo.Account, instanceServer, ImpersonateHelper.GetAccessToken(), out targetToken);

                int ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(targetToken, folderId, out folder);
                if (ret == (int)Constants.ReturnValue.RETURN_OK)
                {
                    Dictionary<string, object> folderDict = GetServerFolderDict(folder, targetToken);
                    bool isArcFolder = false;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderIsArcFolder(GetTokenByCondition(), folderId, ref isArcFolder);
                    folderDict["isArcFolder"] = isArcFolder;
                    folderDict["uploadTypes"] = GetUploadTypesDictList();
                    result["folderSetInfo"] = folderDict;
                }

                result["result"] = ret;
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 从服务器获取指定文件夹数据，创建文件夹Dictionary对象
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        protected Dictionary<string, object> GetServerFolderDict(IEDoc2Folder folder, string token)
        {
            TeamInfo teamInfo = null;
            if (folder == null || folder.FolderId < 1)
            {
                return null;
            }

            Dictionary<string, object> folderDict = new Dictionary<string, object>();

            folderDict["type"] = folder.FolderType == 1 ? 1 : 4;
            folderDict["id"] = folder.FolderId;

            string[] folders = folder.FolderPath.Split('\\');

            if (folder.FolderId == 1)
            {
                folderDict["name"] = WebsiteUtility.GetCompanyName();
            }
            else if (folder.ParentFolderId == 2)
            {
                folderDict["name"] = WebsiteUtility.GetPersonalSpaceName();
            }
            else
            {
                if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()))
                {
                    if (folders.Length == 2 || folders.Length == 3)
                    {
                        WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(folders[1]), out teamInfo);
                    }

                }


                if (folders.Length == 2 && teamInfo != null && teamInfo.TeamStatus == 1)
                {
                    folderDict["name"] = teamInfo.TeamName;
                    folderDict["teamId"] = teamInfo.TeamId;
                    folderDict["teamModifyTime"] = teamInfo.TeamModifyTime;
                    folderDict["teamCreateTime"] = teamInfo.TeamCreateTime;
                }
                else
                {
                    folderDict["name"] = folder.FolderName;
                }

            }


            MelvoZa.Document.IEDoc2Folder parentFolder = null;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folder.ParentFolderId, out parentFolder);
            if (parentFolder != null && parentFolder.FolderId > 0)
            {
                if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && folders.Length == 3 && teamInfo != null && teamInfo.TeamStatus == 1)
                {
                    folderDict["parentFolderName"] = teamInfo.TeamName;
                }
                else
                {
                    folderDict["parentFolderName"] = parentFolder.FolderName;
                }

            }
            else
            {
                folderDict["parentFolderName"] = "";
            }

            folderDict["size"] = folder.FolderSize;
            folderDict["alertSize"] = folder.FolderAlertSize;

            bool inherits;
            folderDict["forbiddenFileExtensions"] = GetServerForbiddenFileExtensions(folder, out inherits);
            folderDict["forbiddenFileExtensionsInherits"] = inherits;

            folderDict["maxFolderSize"] = folder.FolderMaxFolderSize;
            folderDict["maxFileSize"] = folder.FolderMaxFileSize;
            folderDict["createTime"] = folder.FolderCreateTime;
            int folderCreateOperator = folder.FolderCreateOperator;
            folderDict["creatorId"] = folderCreateOperator;
            folderDict["creatorName"] = folder.FolderCreateOperatorName;
            folderDict["code"] = folder.FolderCode;
            folderDict["state"] = folder.FolderState;
            folderDict["modifyTime"] = folder.FolderModifyTime;
            folderDict["securityLevel"] = folder.SecurityLevelId;
            folderDict["childFolderCount"] = folder.FolderChildFoldersCount;
            folderDict["childFileCount"] = folder.FolderChildFilesCount;
            folderDict["path"] = folder.FolderPath;

            string namePath;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out namePath);
            folderDict["namePath"] = namePath;

            folderDict["folderType"] = folder.FolderType;
            folderDict["isDeleted"] = folder.IsDeleted;
            folderDict["editorId"] = folder.FolderModifyOperator;
            folderDict["editorName"] = folder.FolderModifyOperatorName;
            folderDict["parentFolderId"] = folder.ParentFolderId;
            folderDict["remark"] = folder.FolderRemark;
            int permission;
            WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(this.GetTokenByCondition(), folder.FolderId, out permission);
            if (permission == 0)
            {
                permission = 1;
            }

            folderDict["permission"] = permission;
            String enabledFolderTypeSetStr = "";
            WebsiteUtility.Instance.DocumentManagement.GetFolderCfgById(token, folder.FolderId, 2, ref enabledFolderTypeSetStr);
            folderDict["enabledFolderTypeSet"] = enabledFolderTypeSetStr;

            //重复文件名禁止相关
            int repeatedFileNameForbiddenFlag = 0;
            bool repeatedFileNameForbidden = WebsiteUtility.Instance.DocumentManagement.CheckRepeatedFileNameForbidden(token, folder.FolderId, false, ref repeatedFileNameForbiddenFlag);
            folderDict["repeatedFileNameForbidden"] = repeatedFileNameForbidden;

            int ret = 0;
            UploadType uploadType = null;
            WebsiteUtility.Instance.DocumentManagement.GetFolderUploadType(folder.FolderId, true, ref uploadType, ref ret);
            folderDict["uploadType"] = (uploadType == null ? 0 : uploadType.Id);

            return folderDict;
        }

        /// <summary>
        /// 获取文件夹受限文件类型列表，约定：其中逗号分隔的扩展名以 . 开头且全部为小写字母，如：.exe,.mp3
        /// </summary>
        /// <param name="folder">文件夹</param>
        /// <param name="inherits">是否继承</param>
        /// <returns>拼接好的受限文件类型列表</returns>
        private string GetServerForbiddenFileExtensions(IEDoc2Folder folder, out bool inherits)
        {
            inherits = false;
            if (folder == null || folder.FolderId < 1)
            {
                return "";
            }
            String extensions = folder.FolderForbiddenFileExtensions;
            if (String.IsNullOrEmpty(extensions))
            {
                String[] parentIdArr = folder.FolderPath.Remove(folder.FolderPath.LastIndexOf(folder.FolderId.ToString()), folder.FolderId.ToString().Length).Split(
                                                               new char[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
                if (parentIdArr.Length > 0)
                {
                    int[] idArr = Array.ConvertAll(parentIdArr, new Converter<string, int>(int.Parse));
                    for (int i = idArr.Length - 1; i >= 0; i--)
                    {
                        IEDoc2Folder pFolder;
                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(idArr[i], out pFolder);
                        if (!String.IsNullOrEmpty(pFolder.FolderForbiddenFileExtensions))
                        {
                            inherits = true;
                            extensions = pFolder.FolderForbiddenFileExtensions;
                            break;
                        }
                    }

                }
            }
            return extensions;
        }


        /// <summary>
        /// 根据ID从服务器获取文件夹名称
        /// </summary>
        /// <param name="result"></param>
        protected void GetServerFolderNameById(Dictionary<string, object> result)
        {
            int folderId = 0;
            if (!int.TryParse(((string)Context.Request.Form["folderId"]), out folderId))
            {
                return;
            }

            string token;
            string instanceServer = System.Configuration.ConfigurationManager.AppSettings["MelvoZa.instanceTargetServer"];
            int currUserId;
            WebsiteUtility.Instance.LogManagement.GetCurUserId(GetTokenByCondition(), out currUserId);
            BasicInfo userInfo = OrgServiceFactory.UserService.GetBasicInfo(currUserId);
            WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(userInfo.Account, instanceServer, ImpersonateHelper.GetAccessToken(), out token);

            IEDoc2Folder folder;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderId, out folder);
            if (ret == (int)Constants.ReturnValue.RETURN_OK)
            {
                result["name"] = folder.FolderName;
            }
            result["result"] = ret;
        }

        protected void GetFolderNameById(Dictionary<string, object> result)
        {
            int folderId = 0;
            if (!int.TryParse(((string)Context.Request.Form["folderId"]), out folderId))
            {
                return;
            }


            IEDoc2Folder folder;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folder);
            if (ret == (int)Constants.ReturnValue.RETURN_OK)
            {
                result["name"] = folder.FolderName;
            }
            result["result"] = ret;
        }


        private void FileVersionCompare(Dictionary<string, object> result)
        {
            int oldFileVersionId = MelvoZa.Website.PageHelper.GetFormValue("firstFileVersionId", 0);
            int newFileVersionId = MelvoZa.Website.PageHelper.GetFormValue("secdFileVersionId", 0);
            string newerText = string.Empty;
            string olderText = string.Empty;
            string token = this.GetTokenByCondition();

            int result1 = 0, result2 = 0;

            try
            {
                StringBuilder queryStrNew = new StringBuilder();
                StringBuilder queryStrOld = new StringBuilder();
                if (oldFileVersionId != 0)
                {
                    queryStrNew.AppendFormat($" oldFileVersionId:{oldFileVersionId}");

                }
                if (newFileVersionId != 0)
                {
                    queryStrOld.AppendFormat($" oldFileVersionId:{newFileVersionId}");

                }
                List<object> sortNestConditions = new List<object>() {
                    new {
                            field = "createdTime",
                            order = "desc"
                    }
                };
                long TotalRecord = 0;

                var contentNew = FileContentVersionProvider.GetFileContentVersionByCondition(1, 10, queryStrNew.ToString(), new List<string>(), sortNestConditions, out TotalRecord);
                if (contentNew != null)
                {
                    if (contentNew.Count() > 0)
                    {
                        newerText = contentNew.FirstOrDefault().FileContent;
                    }
                }
                else
                {
                    result1 =
                          WebsiteUtility.Instance.DocumentManagement.GetFileVersionContent(token, oldFileVersionId, out newerText);
                    if (result1 == (int)Constants.ReturnValue.RETURN_OK)
                    {
                        if (newerText.StartsWith("EX:"))
                        {
                            result1 = Convert.ToInt32(newerText.Replace("EX:", ""));
                            newerText = string.Empty;
                        }
                        else
                            FileContentVersionProvider.WriteFileContentVersion(new FileContentVersionDto() { Id = Guid.NewGuid().ToString("N"), FileContent = newerText, WriteTime = DateTime.Now.ToUniversalTime(), OldFileVersionId = oldFileVersionId });

                    }
                }

                var contentOld = FileContentVersionProvider.GetFileContentVersionByCondition(1, 10, queryStrOld.ToString(), new List<string>(), sortNestConditions, out TotalRecord);
                if (contentOld != null)
                {
                    if (contentOld.Count() > 0)
                    {
                        olderText = contentOld.FirstOrDefault().FileContent;
                    }
                }
                else
                {
                    result2 =
                        WebsiteUtility.Instance.DocumentManagement.GetFileVersionContent(token, newFileVersionId, out olderText);
                    if (result2 == (int)Constants.ReturnValue.RETURN_OK)
                    {
                        if (olderText.StartsWith("EX:"))
                        {
                            result2 = Convert.ToInt32(olderText.Replace("EX:", ""));
                            olderText = string.Empty;
                        }
                        else
                            FileContentVersionProvider.WriteFileContentVersion(new FileContentVersionDto() { Id = Guid.NewGuid().ToString("N"), FileContent = olderText, WriteTime = DateTime.Now.ToUniversalTime(), OldFileVersionId = newFileVersionId });

                    }
                }

            }
            catch (Exception ex)
            {
                LogManager.Error("", ex.ToString());
            }


            var COMPARECOUNT = "10000";
            if (System.Environment.GetEnvironmentVariable("COMPARECOUNT") != null)
            {
                COMPARECOUNT = System.Environment.GetEnvironmentVariable("COMPARECOUNT");
            }
            var countMessage = string.Empty;
            var firstCount = newerText.Split("\n").Length;
            var secedCount = olderText.Split("\n").Length;

            if (firstCount >= Convert.ToInt32(COMPARECOUNT) || secedCount >= Convert.ToInt32(COMPARECOUNT))
            {
                countMessage = COMPARECOUNT;
            }
            result["countMessage"] = countMessage;
            result["firstText"] = newerText;
            result["firstText"] = newerText;
            result["secdText"] = olderText;
            result["firstnResult"] = result1;
            result["secdnResult"] = result2;
        }

        private void FileVersionCompareTypeCheck(Dictionary<string, object> result)
        {
            string extension = System.IO.Path.GetExtension(((string)Context.Request.Form["fileName"]));
            int typeCheck = 9;
            if (!String.IsNullOrEmpty(extension))
            {
                typeCheck = extension.StartsWith(".") ? WebsiteUtility.Instance.DocumentManagement.FileVersionContentTypeCheck(extension) : 1;
            }

            result["result"] = typeCheck;
        }

        protected void GetFolderPath(Dictionary<string, object> result)
        {
            string path = "";
            int folderId = PageHelper.GetFormValue("folderId", 0);
            if (folderId > 0)
            {
                IEDoc2Folder folder = null;

                if (WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folder) == (int)Constants.ReturnValue.RETURN_OK)
                {
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetRelativePath(folder.FolderPath, out path);
                }
            }

            String[] folders = path.Split('\\');
            if (folders[0].ToLower() == "team")
            {
                folders[0] = WebsiteUtility.GetTeamSpaceName();
                path = String.Join("\\", folders);
            }
            result["path"] = path;
        }

        /// <summary>
        /// 获取更新进度
        /// </summary>
        /// <param name="result"></param>
        protected void GetUpdateProgress(Dictionary<string, object> result)
        {
            string upload = (string)Context.Request.Form["upload"];
            IDictionary<string, string> param = new Dictionary<string, string>();
            param.Add("module", "WebClient");
            param.Add("fun", "GetUpdateProgress");
            param.Add("upload", upload);
            string requestApi = PageHelper.GetConfigurationSettingsValue("TransportUrl", "http://transport:6261");
            ApiResult ret = ApiRequest.Post(requestApi, "WebCore", param, true);
            if ((Dictionary<string, object>)ret.Dict == null)
            {
                LogManager.Error("转发请求更新文件时的进度条出错", requestApi, ret.RawData);
                return;
            }

            object obj;
            if (((Dictionary<string, object>)ret.Dict).TryGetValue("result", out obj))
            {
                result["result"] = obj;
            }
        }



        protected void SaveUserInfo(Dictionary<string, object> result)
        {
            try
            {
                string email = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtEmail"].ToString().ToLower();
                string realNameAlias = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtRealname"];
                int genderFlag = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_chkGenderMale"]);
                string birthday = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtBirthday"];
                string telephoneNumber = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtTelephone"];
                string mobileNumber = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtMobile"];
                string languageKey = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtLang"];
                string userFace = "";

                int dateFormat = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_dateFormat"]);
                int timeFormat = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_timeFormat"]);
                int docViewMode = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_docViewMode"]);
                int pageSize = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtDocListPageSize"]);
                int pageSizeSummary = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtDocSummaryPageSize"]);
                int pageSizeThumbnail = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtDocThumbnailPageSize"]);
                int pageSizeIcon = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_txtDocIconPageSize"]);

                int messageType = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_acceptMessageType"]);
                int isAccecptSMS = Convert.ToInt32((string)Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_isAccecptSMS"]);

                int docPreviewModeValue;
                StringValues previewModeObj = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_previewModeValue"];
                if (!int.TryParse(previewModeObj.ToString() == null ? "1" : previewModeObj.ToString(), out docPreviewModeValue))
                {
                    docPreviewModeValue = 1;
                }

                string showFolderTree = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_showFolderTree"];
                bool bShowFolderTree = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_showFolderTree"] == "1" ? true : false;
                bool bRememberLastVisitFolder = Code_Expand.HttpContext.Current.Request.Form["ModifyPerDetails_rememberLastVisitFolder"] == "1" ? true : false;
                string defaultTab = Code_Expand.HttpContext.Current.Request.Form["defaultTab"];

                int ret = 0;

                if (!string.IsNullOrWhiteSpace(email))
                {

                    MelvoZa.Dto.Org.UserInfo user = OrgServiceFactory.UserService.GetUserByEmail(email);
                    if (user != null && user.IdentityId != WebsiteUtility.CurrentUser.IdentityId)
                    {
                        result["result"] = 221;
                        return;
                    }
                }

                if (!string.IsNullOrWhiteSpace(mobileNumber))
                {
                    MelvoZa.Dto.Org.BasicInfo user = OrgServiceFactory.UserService.GetBasicInfoByMobile(mobileNumber);
                    if (user != null && user.IdentityId != WebsiteUtility.CurrentUser.IdentityId)
                    {
                        result["result"] = 225;
                        return;
                    }
                }
                ret = WebsiteUtility.Instance.OrgnizationManagement.ChangeCurrentUserInfo(this.GetTokenByCondition(), realNameAlias, email, genderFlag, String.IsNullOrEmpty(birthday) ? DateTime.MinValue.Date : DateTime.Parse(birthday), telephoneNumber, mobileNumber, userFace);

                if (!String.IsNullOrEmpty(languageKey))
                {
                    OrgServiceFactory.UserService.ChangeUserLang(WebsiteUtility.CurrentUser.ID, languageKey);

                    WebsiteUtility.CurUserLanguage = languageKey;
                }

                result["result"] = ret;
                result["userFace"] = "";
                result["result"] = ret;

            }
            catch
            {
                result["result"] = 1;
            }
        }

        /// <summary>
        /// 邀请企业外部用户注册
        /// </summary>
        /// <param name="result"></param>
        private void InviteExternalUser(Dictionary<string, object> result)
        {
            string mails = (string)Context.Request.Form["mails"];
            int teamId = Convert.ToInt32((string)Context.Request.Form["teamId"]);
            bool check = Convert.ToBoolean((string)Context.Request.Form["check"]);
            if (String.IsNullOrEmpty(mails))
            {
                result["result"] = "error_invite_emailisnull";
                return;
            }

            if (teamId <= 0)
            {
                result["result"] = "error_invite_teamidisnull";
                return;
            }
            int ret = (int)Constants.ReturnValue.RETURN_OK;
            List<string> emailList = mails.Split(';').ToList();
            MelvoZa.Team.TeamUserInfo teamUserInfo = null;
            ret = WebsiteUtility.Instance.TeamManagement.GetTeamUserInfo(this.GetTokenByCondition(), WebsiteUtility.CurrentUser.IdentityId, teamId, out teamUserInfo);
            if (ret == (int)Constants.ReturnValue.RETURN_OK)
            {
                if (teamUserInfo.UserType == 1
                    || teamUserInfo.UserType == 2)
                {
                    check = false;
                }
            }

            if (check)
            {
                List<string> existedMails;
                ret = WebsiteUtility.Instance.TeamManagement.CheckEmailIsExists(this.GetTokenByCondition(), teamId, emailList, out existedMails);
                if (ret == (int)Constants.ReturnValue.RETURN_OK)
                {
                    if (existedMails.Any())
                    {
                        result["result"] = "error_invite_mailexisted";
                        result["existedMails"] = existedMails;
                        return;
                    }
                    ret = WebsiteUtility.Instance.TeamManagement.CreateInviteRegister(this.GetTokenByCondition(), teamId, emailList);
                }
                else
                {
                    result["result"] = ret;
                }
            }
            else
            {
                ret = WebsiteUtility.Instance.TeamManagement.CreateInviteRegister(this.GetTokenByCondition(), teamId, emailList);
            }


            result["result"] = ret;
        }

        private void CheckIfLogin(Dictionary<string, object> result)
        {
            result["result"] = true;
            try
            {
                string userToken = GetTokenByCondition();

                if (String.IsNullOrWhiteSpace(userToken) || !WebsiteUtility.Instance.OrgnizationManagement.IsLogin(userToken))
                {
                    result["result"] = false;
                }
            }

            catch (Exception)
            {
                result["result"] = false;
            }



        }

        /// <summary>
        /// 判断文件的当前时间差与过期时间差
        /// </summary>
        /// <param name="result"></param>
        private void ExpirationTime(Dictionary<string, object> result)
        {
            string code = (string)Context.Request.Form["code"];
            if (!String.IsNullOrEmpty(code))
            {
                if (code.StartsWith("B"))
                {
                    IEDoc2FilePublish files = null;
                    if (WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out files) == (int)Constants.ReturnValue.RETURN_OK && files != null)
                    {
                        int isOverDue = 0;
                        if (files.Publish_EndTime.Date != DateTime.MaxValue.Date)
                        {
                            if (files.Publish_EndTime.AddDays(1).Date <= DateTime.Now.Date)
                                isOverDue = 1;
                        }
                        result["isOverDue"] = isOverDue;
                        result["publishEndTime"] = files.Publish_EndTime;
                        result["currentTime"] = DateTime.Now;
                    }
                }
                if (code.StartsWith("A"))
                {
                    IEDoc2FilePublish files = null;
                    if (WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out files) == (int)Constants.ReturnValue.RETURN_OK)
                    {
                        int isOverDue = 0;
                        if (files.Publish_EndTime.Date != DateTime.MaxValue.Date)
                        {
                            if (files.Publish_EndTime.AddDays(1).Date <= DateTime.Now.Date)
                                isOverDue = 1;
                        }
                        result["isOverDue"] = isOverDue;
                        result["currentTime"] = DateTime.Now;
                        result["publishEndTime"] = files.Publish_EndTime;
                    }
                }

            }

        }

        /// <summary>
        /// 获取文件标签
        /// </summary>
        /// <param name="result"></param>
        private void GetFileTags(Dictionary<string, object> result)
        {
            List<MelvoZa.Document.IEDoc2ObjTags> tagList = null;
            string fileId = (string)Context.Request.Form["fileId"];
            if (!String.IsNullOrEmpty(fileId))
            {
                int id = Convert.ToInt32(fileId);
                IEDoc2File file = null;
                if (WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), id, out file) == (int)Constants.ReturnValue.RETURN_OK)
                {
                    WebsiteUtility.Instance.EDoc2FileManagement.GetFileTags(id, ref tagList);
                }
            }
            result["tags"] = tagList;
        }

        /// <summary>
        /// 删除文件标签
        /// </summary>
        /// <param name="result"></param>
        private void DeleteFileTags(Dictionary<string, object> result)
        {

            String token = this.GetTokenByCondition();
            string fileId = (string)Context.Request.Form["fileId"];
            string tagsId = (string)Context.Request.Form["tagsId"];
            int id = Convert.ToInt32(fileId);
            IEDoc2File file = null;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(token, id, out file);
            if (!string.IsNullOrEmpty(tagsId) && file != null)
            {
                string[] tags = tagsId.Split(',');
                int identityId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
                foreach (String tag in tags)
                {
                    WebsiteUtility.Instance.EDoc2FileManagement.DelFileTag(WebsiteUtility.CurrentUserToken, identityId, id, tag);
                }
            }
            result["result"] = 1;
        }

        /// <summary>
        /// 设置文件标签
        /// </summary>
        /// <param name="result"></param>
        private void SetFileTags(Dictionary<string, object> result)
        {
            string fileId = (string)Context.Request.Form["fileId"];
            string insertData = (string)Context.Request.Form["insertData"];
            string deleteData = (string)Context.Request.Form["deleteData"];
            SetFilesTags(fileId.Split(","), insertData, deleteData, ref result);
        }

    }
}
