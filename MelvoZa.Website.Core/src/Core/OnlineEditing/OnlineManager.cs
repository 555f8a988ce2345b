/*
 * Decides whether a user may preview, print, download or edit a document online, and supplies the
 * document's bytes and context to the online editor. CheckOnlineEditing and CalcFilePermInfo both
 * route into the shared CheckOnlineEditingWithoutSharePublish chain, which starts with the
 * subclass's CheckModifyPermBySub and stops at the first failing rule. Share and publish links are
 * handled through impersonated tokens from GetTempToken, which CalcFilePermInfo undoes before it
 * returns. The PreviewType property, "OWAConverter" or "WebOfficeConverter", steers converter
 * matching and the latest-version test. GetFileStream then opens either the stored file or its
 * decrypted copy, and WriteLogToFile appends diagnostics to a daily log file.
 */
using MelvoZa.Api.Region;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.IAppService;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Share;
using MelvoZa.WorkFlow;
using MelvoZa.Website.Core.OnlineEditing.Models;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace MelvoZa.Website.Core.OnlineEditing
{
    /// <summary>
    /// 在线编辑业务逻辑对象
    /// </summary>
    public abstract class OnlineManager
    {
        /// <summary>
        /// First step of the edit-check chain; it receives the lowercased extension and the last
        /// file size, and any result other than ALLOW ends the chain with that code and message.
        /// </summary>
        public abstract int CheckModifyPermBySub(string fileExtName, long fileSize, out string notEditMsg);

        /// <summary>
        /// Only the values "OWAConverter" and "WebOfficeConverter" are acted on; any other value
        /// makes CheckOnlineEditing return 1 and skips the version checks in
        /// GetImpersonateTokenByInvalidToken.
        /// </summary>
        protected string PreviewType { get; set; }

        /// <summary>
        /// 获取文件流
        /// </summary>
        /// <param name="permExtendInfo"></param>
        /// <returns></returns>
        public Stream GetFileStream(OnlinePermExtendInfo permExtendInfo)
        {
            if (permExtendInfo == null)
                return null;
            // Reads the version recorded in the extension info, which is not necessarily the
            // file's last version, so historical versions are streamed as well.
            int fileVerId = permExtendInfo.FileInfo.CurrentFileVerId;
            IFileAgent _fileAgent = RegionApi.CreateFileAgent();
            // The storage route comes entirely from the region snapshot built by GetRegionInfo and
            // stored in CreatePermExtendInfo.
            RuleStorageResult result = new RuleStorageResult()
            {
                RegionId = permExtendInfo.RegionInfo.RegionId,
                RegionType = permExtendInfo.RegionInfo.RegionType,
                RegionUrl = permExtendInfo.RegionInfo.RegionUrl,
                StorageId = permExtendInfo.RegionInfo.StorageId,
                StoragePlatform = permExtendInfo.RegionInfo.StoragePlatform
            };
            FAInput input = new FAInput(fileVerId, FileStorageType.Normal, result);
            Stream stream = null;
            var decryptFlag = RegionApi.IsEnableDecryption();
            Console.WriteLine($"是否开启加解密:{decryptFlag}");
            var toDecrypt = RegionApi.VerifyFileEncrypted(fileVerId, permExtendInfo.FileInfo.FileId, permExtendInfo.FileInfo.FileName);
            Console.WriteLine($"验证文件:{toDecrypt}");
            // The decrypted copy is read only when decryption is enabled system-wide and this
            // version is reported as encrypted; otherwise the raw stored bytes are opened.
            if (decryptFlag && toDecrypt)
            {
                // Can return null when no usable decrypted copy exists, and that null is passed
                // straight back to the caller.
                stream = GetDecryptFile(fileVerId, permExtendInfo.FileInfo.FileExtName);
            }
            else
            {
                // Blocks on the asynchronous open, so the calling thread waits for storage.
                stream = _fileAgent.OpenReadAsync(input).Result;
            }
            return stream;
        }
        /// <summary>
        /// 获取转换中间文件
        /// </summary>
        /// <param name="FileVerId"></param>
        /// <param name="FileExtName"></param>
        /// <returns></returns>
        public Stream GetDecryptFile(int FileVerId, string FileExtName = "")
        {
            try
            {
                var fdInfo = RegionApi.GetDecryptFile(FileVerId);
                // Only a DecryptState of 200 counts as a finished decrypted copy; a missing record
                // or any other state yields null.
                if (fdInfo == null || fdInfo.DecryptState != 200)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(FileExtName))
                {
                    FileExtName = Path.GetExtension(fdInfo.FileName);
                }
                // Adds a dot only when one is missing, so "docx" and ".docx" give the same path;
                // e.g. StoragePath "a/b" with "docx" gives "a/b.docx".
                var path = $"{fdInfo.StoragePath}{(FileExtName.StartsWith('.') ? FileExtName : "." + FileExtName)}";
                var info = RegionApi.GetConvFileStorageInfo(FileVerId, RegionConfig.CurrentRegion.RegionId, path);
                IFileAgent agent = RegionApi.CreateFileAgent();
                var regionModel = RegionApi.GetRegionById(RegionConfig.CurrentRegion.RegionId);
                // Always targets the current region; when no conversion storage info is found,
                // StoragePlatform falls back to 0 and StorageId to 1.
                RuleStorageResult result = new RuleStorageResult()
                {
                    RegionId = RegionConfig.CurrentRegion.RegionId,
                    RegionType = RegionConfig.CurrentRegion.RegionType,
                    StoragePlatform = info==null?0: info.StoragePlatform,
                    StorageId = info == null ? 1 : info.StorageId,
                    RegionUrl = regionModel.TSAP
                };
                FAInput input = new FAInput(FileVerId, FileStorageType.FDFS, result, path);
                return agent.OpenReadAsync(input).Result;
            }
            catch (Exception ex)
            {
                WebsiteUtility.Log.Error($"get GetDecryptFile file error; FileVerId={FileVerId},error={ex.Message}");
            }
            return null;
        }
      
        /// <summary>
        /// 获取临时访问token
        /// </summary>
        /// <param name="token"></param>
        /// <param name="shareCode"></param>
        /// <param name="publishCode"></param>
        /// <returns>获取失败返回null;获取成功返回token或者 string.Empty</returns>
        public string GetTempToken(string token, string shareCode, string publishCode)
        {
            string temp_token = token;
            if (!string.IsNullOrEmpty(shareCode))
            {
                int shareUID = -1;
                // "-1" skips the share lookup and impersonates with shareUID still -1; any other
                // value must parse as an integer, or Convert.ToInt32 throws.
                if (Convert.ToInt32(shareCode) != -1)//共享中指定子用户打开的超链接shareCode扩展为:-1,数据库共享ID|0,登录用户ID
                {
                    EDoc2Share eDoc2Share;
                    WebsiteUtility.Instance.ShareManagement.GetShareById(token, Convert.ToInt32(shareCode), out eDoc2Share);
                    shareUID = eDoc2Share.UserId;
                    // An expired share returns null before any impersonation happens, which tells
                    // it apart from the publish failure that returns string.Empty.
                    if (DateTime.Now > eDoc2Share.ShareEndTime)
                    {
                        return null;
                    }
                }
                // Overwrites temp_token with the impersonated user's token, which the caller must
                // later release with UndoImpersonate.
                WebsiteUtility.Instance.OrgnizationManagement.Impersonate(shareUID, "", ImpersonateHelper.GetAccessToken(), out temp_token);
            }
            else if (!string.IsNullOrEmpty(publishCode))
            {
                ImpersonationHelper.ImpersonatePublish(publishCode, "", out temp_token);
                if (string.IsNullOrEmpty(temp_token))
                {
                    return string.Empty;
                }
            }

            return temp_token;
        }

        /// <summary>
        /// 设置文件状态为在线编辑状态
        /// </summary>
        /// <param name="token"></param>
        /// <param name="operatorId"></param>
        /// <param name="fileId"></param>
        /// <param name="fileState"></param>
        /// <returns></returns>
        public int SetFileState(string token, int operatorId, int fileId, int fileState)
        {
            // Starts at 1 so that an exception before the state call reports failure.
            int res = 1;
            try
            {
                res = RegionApi.SetFileStateByFileId(token, fileId, fileState);
                // An operation log is written only when the state change succeeds (0), and only
                // for NORMAL and ONLINE; any other state is changed without a log entry.
                if (res == 0)
                {
                    switch (fileState)
                    {
                        case EDocFileState.NORMAL:
                            RegionApi.AddOperateLog_Online(token, fileId, operatorId, 387);
                            break;
                        case EDocFileState.ONLINE:
                            RegionApi.AddOperateLog_Online(token, fileId, operatorId, 386);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the caller only sees the last res value.
                LogManager.Error("", ex.Message + "\n" + ex.StackTrace, null);
            }

            return res;
        }
        /// <summary>
        /// 检测文件是否可以在线编辑
        /// 检测：文件类型，文件状态，文件大小，是否是最新版本，系统是否启用该功能
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileInfo"></param>
        /// <param name="onlineEditing"></param>
        /// <param name="collaborativeEditing"></param>
        /// <param name="isHistoryVer"></param>
        /// <param name="filePerm"></param>
        /// <param name="notEditMsg"></param>
        /// <param name="errorFromUserName"></param>
        /// <returns></returns>
        private int CheckOnlineEditingWithoutSharePublish(string token, IEDoc2File fileInfo, bool onlineEditing, bool collaborativeEditing, bool isHistoryVer, int filePerm, out string notEditMsg, ref string errorFromUserName)
        {
            // Checks run in a fixed order and the first failure wins, so a deleted historical
            // version reports NOT_LAST_FILE_VER, not IS_DELETED.
            int res = OnlineEditingCheckCode.ALLOW;
            notEditMsg = "";
            var fileExtName = fileInfo.FileExtName.ToLower();
            res = CheckModifyPermBySub(fileExtName, fileInfo.FileLastSize, out notEditMsg);
            if (res != OnlineEditingCheckCode.ALLOW)
            {
                return res;
            }
            //检测是否是以前版本
            if (isHistoryVer)
            {
                notEditMsg = "历史版本不允许在线编辑isHistoryVer=" + isHistoryVer;
                return OnlineEditingCheckCode.NOT_LAST_FILE_VER;

            }
            //检测是否是删除文件
            if (fileInfo.IsDeleted)
            {
                notEditMsg = "当前文件已删除，文件路径=" + fileInfo.FilePath;
                return OnlineEditingCheckCode.IS_DELETED;
            }
            //检测是否是附件文件夹中文件
            var topAttFolder = WebsiteUtility.Instance.TopAttachFolderId;
            // Matches on the top attachment folder id plus a backslash, so with id 5 the path
            // "5\12\a" is rejected while "50\a" is not.
            if (fileInfo.FilePath.StartsWith($"{topAttFolder}\\"))
            {
                notEditMsg = $"附件文件不支持在线编辑，文件路径={fileInfo.FilePath} ||| 顶层附件文件夹Id={topAttFolder}";
                return OnlineEditingCheckCode.ATTACHMENT;
            }
            //是否启用在线编辑
            if ((!onlineEditing) || ((!onlineEditing) && (!collaborativeEditing)))
            {
                notEditMsg = $"未启用在线编辑，单人在线编辑={onlineEditing}，多人在线编辑={collaborativeEditing}";
                return OnlineEditingCheckCode.CUR_DISABLE;

            }
            var eid = WebsiteUtility.CurrentUser.IdentityId;
            // A file being edited locally is always rejected, whichever editing modes are on, and
            // the modifying user's name is handed back for display.
            if (fileInfo.FileState == EDocFileState.EDITING_CLIENT)
            {
                notEditMsg = "文件正在本地编辑中不能在线编辑，文件状态=" + fileInfo.FileState;
                errorFromUserName = fileInfo.FileModifyOperatorName;
                return OnlineEditingCheckCode.FILE_STATE_EDITING_CLIENT;
            }
            // With collaborative editing off only NORMAL files pass; a file already ONLINE gets
            // its own code and reports who is editing it. With it on, both NORMAL and ONLINE pass.
            if ((!collaborativeEditing))
            {
                if ((fileInfo.FileState != EDocFileState.NORMAL))
                {
                    if (fileInfo.FileState == EDocFileState.ONLINE)
                    {
                        notEditMsg = $"系统未启用多人协同编辑状态不能在线编辑，文件状态={fileInfo.FileState}，是否启用单人在线编辑={onlineEditing}，是否启用多人在线编辑={collaborativeEditing}";
                        errorFromUserName = fileInfo.FileModifyOperatorName;
                        return OnlineEditingCheckCode.FILE_STATE_EDITING_ONLINE_WITH_CUR_SINGLE_DISABLE_WITH_EDIT_PERM;
                    }
                    else
                    {
                        notEditMsg = "当前文件状态不支持在线编辑，文件状态=" + fileInfo.FileState;
                        return OnlineEditingCheckCode.FILE_STATE;
                    }
                }
            }
            else
            {
                if ((fileInfo.FileState != EDocFileState.NORMAL) && (fileInfo.FileState != EDocFileState.ONLINE))
                {
                    notEditMsg = "当前文件状态不支持在线编辑，文件状态=" + fileInfo.FileState;
                    return OnlineEditingCheckCode.FILE_STATE;
                }
            }
            //无编辑权限
            if ((filePerm & 512) != 512)
            {
                notEditMsg = "无编辑权限不支持在线编辑filePerm=" + filePerm;
                return OnlineEditingCheckCode.PERM;
            }
            List<IMWProcessStrategy> mwProcessStrategies;
            // Reads the process strategies of the parent folder; a null list means no workflow
            // restriction.
            WebsiteUtility.Instance.WorkFlowManagement.GetProcessFolderStrategy(token, fileInfo.ParentFolderId, 1, out mwProcessStrategies);
            if (mwProcessStrategies != null)
            {
                // Any strategy with ProcType 2 is enough to block editing.
                if (mwProcessStrategies.Any(d => d.ProcType == 2))
                {
                    notEditMsg = "绑定更新流程不支持在线编辑";
                    return OnlineEditingCheckCode.UPDATE_PROCESS_BIND;
                }
            }
            return res;
        }

        /// <summary>
        /// 计算文件权限
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileInfo"></param>
        /// <param name="shareCode"></param>
        /// <param name="publishCode"></param>
        /// <param name="onlineEditing"></param>
        /// <param name="collaborativeEditing"></param>
        /// <param name="isHistoryVer"></param>
        /// <param name="canPreview"></param>
        /// <param name="canEdit"></param>
        /// <param name="canPrint"></param>
        public void CalcFilePermInfo(string token, IEDoc2File fileInfo, string shareCode, string publishCode, 
            bool onlineEditing, bool collaborativeEditing, int isHistoryVer, out bool canPreview, out bool canEdit, out bool canPrint, out bool canDownload, out string notEditMsg)
        {
            // All outputs start false, so a branch that does not set a flag leaves it denied;
            // share and publish access never grants edit or download.
            canPreview = false;
            canEdit = false;
            canPrint = false;
            canDownload = false;
            notEditMsg = "";
            int fileId = fileInfo.FileId;
            // Called first so that any expired-share or impersonation failure happens before
            // permissions are read; the token itself is used only for the undo at the end.
            string impersonateToken = GetTempToken(token, shareCode, publishCode);
            if (string.IsNullOrEmpty(publishCode))
            {//非外发
                if (string.IsNullOrEmpty(shareCode))
                {//非共享
                    // A positive isHistoryVer switches to the version-level permission
                    // calculation, so the same mask drives both the edit check and the preview,
                    // print and download bits.
                    int permission = GetFilePerm(token, fileInfo.FileId, isHistoryVer > 0);
                    string errorUser = "";
                    canEdit = CheckOnlineEditingWithoutSharePublish(token, fileInfo, onlineEditing,
                            collaborativeEditing, isHistoryVer > 0, permission, out notEditMsg, ref errorUser) == OnlineEditingCheckCode.ALLOW;
                    // Bits 8, 16 and 32 of the same mask give preview, print and download.
                    canPreview = (permission & 8) == 8;
                    canPrint = (permission & 16) == 16;

                    canDownload = (permission & 32) == 32;

                }
                else
                {//共享 && 保密可共享
                    notEditMsg = "共享shareCode=" + shareCode;
                    // Share rights are queried per flag: 1 fills canPreview and 4 fills canPrint.
                    WebsiteUtility.Instance.ShareManagement.HashSharePermission(token, Convert.ToInt32(shareCode), 1, fileId, out canPreview);
                    WebsiteUtility.Instance.ShareManagement.HashSharePermission(token, Convert.ToInt32(shareCode), 4, fileId, out canPrint);
                }
            }
            else
            {//外发
                notEditMsg = "外发publishCode=" + publishCode;
                int permission = 0;
                // For publish links, preview is granted only when the file lies within the
                // published set; the returned permission is not used here.
                var exist = GetPublishFileExist(fileId, fileInfo.FilePath, publishCode, out permission);
                canPreview = exist;
            }
            // Impersonation is released only for share or publish calls and only when a non-empty
            // token came back.
            if (!string.IsNullOrEmpty(shareCode) || !string.IsNullOrEmpty(publishCode))
            {
                if (!string.IsNullOrEmpty(impersonateToken))
                {
                    ImpersonationHelper.UndoImpersonate(impersonateToken);
                }
            }
        }

        /// <summary>
        /// Picks the version-level or file-level calculation; if the call leaves permission
        /// untouched, the result is 0, which denies everything.
        /// </summary>
        private int GetFilePerm(string token, int fileId, bool isHistoryVer)
        {
            int permission = 0;
            if (isHistoryVer)
            {
                WebsiteUtility.Instance.DocumentManagement.CalculateFileVerPerm(token, fileId, out permission);
            }
            else
            {
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out permission);
            }

            return permission;
        }
        private bool GetPublishFileExist(int fileId, string filePath, string publishCode, out int permission)
        {
            bool exist = false;
            IEDoc2FilePublish filePublish;
            WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(publishCode, out filePublish);
            permission = 0;
            // The first character of the code selects the publish mode; Substring needs a
            // non-empty code, which CalcFilePermInfo guarantees. Any prefix other than "A" or "B"
            // returns false with permission 0.
            switch (publishCode.Substring(0, 1))
            {
                // 按文件外发
                case "A":
                    if (filePublish != null)
                    {
                        List<IEDoc2FilePublishDetail> files;
                        WebsiteUtility.Instance.DocumentManagement.GetPublishFilesByCode(publishCode, out files);
                        // Mode "A" grants access only when this file id is in the published file
                        // list.
                        exist = files.Select(x => x.FileId).Contains(fileId);
                        permission = filePublish.Publish_Permission;
                    }
                    break;
                // 按文件夹外发
                case "B":
                    if (filePublish != null)
                    {
                        IEDoc2Folder folder;
                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(filePublish.Publish_DocId, out folder);
                        if (folder != null)
                        {
                            // Mode "B" compares folder paths with a trailing backslash on both
                            // sides, so folder "1\2" covers "1\2\f" but not "1\23\f".
                            exist = (filePath + "\\").StartsWith(folder.FolderPath.TrimEnd('\\') + "\\");
                            permission = filePublish.Publish_Permission;
                        }
                    }
                    break;
            }

            return exist;
        }

        /// <summary>
        /// 获取转换区对象
        /// </summary>
        /// <param name="regionId">转换区id</param>
        /// <returns>转换区对象</returns>
        public OnlineRegionInfo GetRegionInfo(int regionId, string absoluteUrl, int storageId)
        {
            OnlineRegionInfo onlineRegionInfo = new OnlineRegionInfo();
            IEDoc2Region regive = RegionApi.GetRegionById(regionId);
            // Remote regions serve from their own server address; local or unknown regions use the
            // absolute URL supplied by the caller.
            if (regive != null&&regive.RegionType==RegionTypes.REMOTE)
            {
                onlineRegionInfo.RegionUrl = regive.RegionServer;
            }
            else
            {
                onlineRegionInfo.RegionUrl = absoluteUrl;
            }
            // If the region is not found, RegionId, RegionType and StoragePlatform keep their
            // defaults, while StorageId is always taken from the argument.
            if (regive != null)
            {
                onlineRegionInfo.RegionId = regive.RegionId;
                onlineRegionInfo.RegionType = regive.RegionType;
                onlineRegionInfo.StoragePlatform = regive.StoragePlatform;
            }
            onlineRegionInfo.StorageId = storageId;
            return onlineRegionInfo;
        }
       
        /// <summary>
        /// 创建扩展对象
        /// </summary>
        /// <param name="regionInfo">转换区对象</param>
        /// <param name="fileInfo">文件对象</param>
        /// <param name="fileVerId">文件版本id</param>
        /// <param name="isHistoryVer">是否是历史版本</param>
        /// <param name="shareCode">共享id</param>
        /// <param name="publishCode">外发id</param>
        /// <returns>扩展对象</returns>
        protected OnlinePermExtendInfo CreatePermExtendInfo(string token, OnlineRegionInfo regionInfo,
            IEDoc2File fileInfo, int fileVerId, int isHistoryVer, string shareCode, string publishCode, bool canPreview, bool canEdit, bool canPrint)
        {
            // A null file gives a null result, and GetFileStream treats that as nothing to read.
            if (fileInfo == null)
            {
                LogManager.Info("CreatePermExtendInfo() 文件信息对象为空");
                return null;
            }
            MelvoZa.Dto.Org.UserInfo userInfo = null;
            if (string.IsNullOrEmpty(publishCode))
            {
                userInfo = WebsiteUtility.CurrentUserInfo;
            }
            else
            {
                //用于外发文件远程访问 追加IP地址
                userInfo = new MelvoZa.Dto.Org.UserInfo()
                {
                    Account = Guid.NewGuid().ToString("N"),
                    Name = WebsiteUtility.UserHostAddress
                };
            }

            // Copies a snapshot of the file fields, the chosen version and the computed flags, so
            // later changes to the file are not reflected in this object.
            return new OnlinePermExtendInfo()
            {
                Token = token,
                RegionInfo = regionInfo,
			    UserInfo = new OnlineUserInfo()
                {
					Account = userInfo.Account,
					Name = userInfo.Name,
					UserId=userInfo.IdentityId,
				},
				FileInfo = new OnlineFileInfo()
                {
                    FileId = fileInfo.FileId,
                    ParentFolderId = fileInfo.ParentFolderId,
                    FileName = fileInfo.FileName,
                    FilePath = fileInfo.FilePath,
                    FileExtName = fileInfo.FileExtName,
                    CurrentFileVerId = fileVerId,
                    FileLastVerId = fileInfo.FileLastVerId,
                    FileState = fileInfo.FileState,
                    FileLastSize = fileInfo.FileLastSize,
                    FileCreateOperator = fileInfo.FileCreateOperator,
                    FileModifyOperator = fileInfo.FileModifyOperator,
                    FileRemark = fileInfo.FileRemark,
                    IsHistoryVer = isHistoryVer > 0,
                    CanPreview = canPreview,
                    CanPrint = canPrint,
                    CanEdit = canEdit,
                    ShareCode = shareCode,
                    PublishCode = publishCode
                },
                
            };
        }

        /// <summary>
        /// 检测文件是否可以在线编辑
        /// 检测：文件类型，文件状态，文件大小，是否是最新版本，系统是否启用该功能
        /// </summary>
        /// <param name="fileId">文件id</param>
        /// <param name="currentFileVerId">当前文件版本id</param>
        /// <returns>允许返回0,否则返回检测码</returns>
        public int CheckOnlineEditing(string token, int fileId, int currentFileVerId, string shareCode, string publishCode, int browserPlatform, out IEDoc2File fileInfo, out string errorFromUserName)
        {
            fileInfo = null;
            errorFromUserName = "";
            int res = OnlineEditingCheckCode.ALLOW;

            // An empty token, any share code and any publish code all return 1, so online editing
            // only passes for direct access by an authenticated user.
            if (string.IsNullOrEmpty(token))  return  1;
            
            WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out fileInfo);
            if (string.IsNullOrEmpty(publishCode))
            {//非外发
                if (string.IsNullOrEmpty(shareCode))
                {
                    //检测当前扩展名是否 配置在线编辑转窗口
                    var converter = GetCurrentConverterByPlatform(fileInfo.FileExtName, browserPlatform);
                    // Passes only when a converter is configured for the extension and platform
                    // and its Type equals PreviewType; e.g. PreviewType "OWAConverter" with a
                    // "WebOfficeConverter" match returns 1.
                    if ((converter == null) || ((PreviewType != "OWAConverter" && PreviewType != "WebOfficeConverter") || ((PreviewType == "OWAConverter" && converter.Type != "OWAConverter") || (PreviewType == "WebOfficeConverter" && converter.Type != "WebOfficeConverter"))))
                    {
                        return 1;
                    }
                    // By default a version older than the last one counts as historical; for
                    // WebOffice the comparison is against the version the online-editing service
                    // reports instead.
                    var notLast = currentFileVerId < fileInfo.FileLastVerId;
                    //根据转换类型判断文件目前是否为最新文件版本
                    if (PreviewType == "WebOfficeConverter")
                    {
                        IEDoc2FileVer fileVer;
                        WebsiteUtility.Instance.ConversionManagement.GetOnlineEditingFileVer(fileInfo.FileModifyOperator, fileInfo, out fileVer);
                        notLast = currentFileVerId != fileVer.File_VerId;
                        
                    }

                    // The historical flag also selects the version-level permission calculation,
                    // matching CalcFilePermInfo.
                    var permission = GetFilePerm(token, fileInfo.FileId, notLast);
                    string notEditMsg = "";
                    // The converter's own single-user and collaborative settings decide which file
                    // states pass.
                    res = CheckOnlineEditingWithoutSharePublish(token, fileInfo, converter.OnlineEditing,
                            converter.CollaborativeEditing, notLast, permission, out notEditMsg, ref errorFromUserName);
                }
                else
                {
                    res = 1;
                }
            }
            else
            {
                return 1;
            }

            return res;
        }

        private MelvoZa.Conversion.ConverterItem GetCurrentConverterByPlatform(string extName, int browserPlatform)
        {
            return WebsiteUtility.Instance.ConversionManagement.Configurations().ConverterItems.FirstOrDefault(item =>
            {
                // Wrapping both sides in commas matches whole entries only; SupportExts "doc,docx"
                // matches "doc" through ",doc," but not "oc", ignoring case.
                if (!string.IsNullOrEmpty(item.SupportExts) && ("," + item.SupportExts + ",").IndexOf("," + extName + ",", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Platform 1 uses Enabled, 2 APPEnabled and 4 H5Enabled; any other platform
                    // value matches nothing, so the first converter that fits both tests is
                    // returned, or null.
                    if ((browserPlatform == 1 && item.Enabled) || (browserPlatform == 2 && item.APPEnabled) || (browserPlatform == 4 && item.H5Enabled))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            });
        }
        /// <summary>
        /// 通过无效的token获取有效的token
        /// 仅适用于：OWAConverter在线编辑
        /// </summary>
        /// <param name="userAccount"></param>
        /// <param name="impersonateToken"></param>
        /// <returns></returns>
        public bool GetImpersonateTokenByInvalidToken(string userAccount, int fileId, int currentFileVerId, out string impersonateToken)
        {
            impersonateToken = "";
            // For OWA the requested version must be the file's last version; if the file is not
            // found, the check is skipped and impersonation still goes ahead.
            if (PreviewType == "OWAConverter")
            {
                var file = RegionApi.GetFileById(fileId);
                if (file != null)
                {
                    if (currentFileVerId != file.FileLastVerId)
                    {
                        return false;
                    }
                }
            }
            else if (PreviewType == "WebOfficeConverter")
            {
                // For WebOffice the version must equal the online-editing version; a non-zero
                // lookup result or a null version skips the check.
                if (RegionApi.GetOnlineEditingFileVer_Online(fileId, out IEDoc2FileVer fileVer) == 0)
                {
                    if (fileVer != null)
                    {
                        if (currentFileVerId != fileVer.File_VerId)
                        {
                            return false;
                        }
                    }
                }
            }

            string token;
            // A non-zero result means impersonation failed, so no token is returned and
            // impersonateToken stays empty.
            if (RegionApi.ImpersonateByLoginName_Online(userAccount, out token) != 0)
            {
                return false;
            }
            impersonateToken = token;
            return true;
        }
        /// <summary>
        /// 打印日志
        /// </summary>
        /// <param name="msg"></param>
        public void WriteLogToFile(string msg)
        {
            if (string.IsNullOrEmpty(msg)) return;
            try
            {
                // One file per day, named with the yyyyMMdd pattern under
                // wwwroot/external/onlineediting_logs in the application base directory; the
                // folder is created on first use.
                string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "onlineediting_logs", DateTime.Now.ToString("yyyyMMdd") + ".log");
                string dirName = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                // Opens in append mode, so each entry goes after earlier ones: a timestamp line
                // followed by the message.
                using (var sw = new StreamWriter(fileName, true))
                {
                    sw.WriteLine("{0}---------------------------------\r\n{1}\r\n", DateTime.Now.ToString("HH:mm:ss.fff"), msg);
                    sw.Close();
                }
            }
            catch { }
        }
    }
}
