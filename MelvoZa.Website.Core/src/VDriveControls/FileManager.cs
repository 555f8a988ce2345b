using MelvoZa.Core.SignalrService;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto;
using MelvoZa.Dto.Constants;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using MelvoZa.Website.Core.Model.VDriveModels.Version;
using MelvoZa.Website.Core.Utils.VDriveUtils;
using FDFSFileStorageInfo = MelvoZa.FDFS.EDoc2FileStorageInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Threading.Tasks;
using MelvoZa.Package.Log;
using MelvoZa.Common;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Website.VDriveControls
{
    public class FileManager : RichClientControl
    {
        public SignalrSend signalrSend = new SignalrSend();
        /// <summary>
        /// 重命名文件
        /// </summary>
        public Core.Model.VDriveModels.ResultInfo Rename(string token, int fileId, string newFileName, string newFileRemark)
        {
            var result = new Core.Model.VDriveModels.ResultInfo();
            result.Message = string.Empty;
            int resultCode = BusinessDataConsts.ERROR;
            try
            {
                var manager = WebsiteUtility.Instance.DocumentManagement;
                MelvoZa.Document.IEDoc2File file;
                resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file);
                // 同层级重名检查
                if (resultCode == BusinessDataConsts.SUCCESS && file != null)
                {
                    if (file.FileState == 16)
                    {
                        resultCode = 629;
                        return result;
                    }
                    var folderId = file.ParentFolderId;
                   if(file.FileName.ToLower() != newFileName.ToLower())
                    {
                        bool existFile;
                        int existFileId = manager.ExistsFile(token, folderId, newFileName, out existFile);
                        if (existFile && existFileId != fileId)
                        {
                            resultCode = 610;
                            return result;
                        }
                    }
                }
                resultCode = WebsiteUtility.Instance.DocumentManagement.RenameFile(token, fileId, newFileName, newFileRemark);
            }
            catch (Exception e)
            {
                resultCode = BusinessDataConsts.ERROR;
                result.Message = e.ToString();
            }
            finally
            {
                result.ResultCode = resultCode;
            }
            return result;
        }

        /// <summary>
        /// 根据文件ID 获取文件详细信息
        /// </summary>
        public void GetFileById(Dictionary<string, object> result)
        {
            //从url中获取token
            var token = PageHelper.GetRequestValue("token");
            //从表单中获取fileId
            var fileId = PageHelper.GetFormValue("fileId", 0);
            Core.Model.VDriveModels.Document.FileResultInfo vdriveFile = new Core.Model.VDriveModels.Document.FileResultInfo();
            BuilderInfoUtil bu = new BuilderInfoUtil();
            vdriveFile.Message = string.Empty;
            int resultCode = BusinessDataConsts.ERROR;
            try
            {
                MelvoZa.Document.IEDoc2File file;
                //调用获取文件对象的方法//最终获取文件关联流程状态等信息
                resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file);
                if (file == null || WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(token, fileId, out int permission) != 0 || (permission & (int)DocPermission.PERM_DOC_READ) == 0)
                {
                    resultCode = file == null ? 601 : EDoc2WebCode.DS_AccessDenyed;
                    vdriveFile.ResultCode = resultCode;
                    result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
                    return;
                }
                if (resultCode == BusinessDataConsts.SUCCESS)
                {
                    //转接口对象：先创建，再初始化属性
                    bu.FileToResultInfo(file, vdriveFile, token);
                }

                vdriveFile.FileModifyOperatorName = vdriveFile.FileModifyOperatorName;
                vdriveFile.FileCurrentOperatorName = vdriveFile.FileCurrentOperatorName;
                vdriveFile.FileCreateOperatorName = vdriveFile.FileCreateOperatorName;
                //1、获取当前用户id
                var userId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);

                if (userId > 0)
                {
                    //3、根据文件id获取收藏的文件中是否包含当前文件（这里只考虑了文件没有考虑文件夹）
                    MelvoZa.Data.DataEntities.DmsFavoriteDataEntity de;
                    resultCode = WebsiteUtility.Instance.EDoc2Managers.EDoc2FavoriteManager.GetFavorFileNodeByData(userId
                        , vdriveFile.FileId.ToString(), out de);
                    if (de != null && de.FvType == 2 && resultCode == BusinessDataConsts.SUCCESS)
                    {
                        vdriveFile.FavoriteId = de.FvId;
                    }
                }
                else
                {
                    vdriveFile.FavoriteId = 0;
                    resultCode = BusinessDataConsts.SUCCESS;
                }
            }
            catch (Exception e)
            {
                vdriveFile.Message = e.ToString();
            }
            finally
            {
                vdriveFile.ResultCode = resultCode;
            }

            if (vdriveFile != null)
            {
                if (vdriveFile.FileId > 0)
                {
                    var protectedFileObject = new MelvoZa.Document.IEDoc2File
                    {
                        FileId = vdriveFile.FileId,
                        ParentFolderId = vdriveFile.ParentFolderId,
                        FileState = vdriveFile.FileState,
                        FileCurrentOperatorId = vdriveFile.FileCurrentOperatorId,
                        FileCurrentOperatorName = vdriveFile.FileCurrentOperatorName,
                        FileArchiveTime = vdriveFile.FileArchiveTime
                    };
                    vdriveFile.FileState = protectedFileObject.FileState;
                    vdriveFile.FileCurrentOperatorId = protectedFileObject.FileCurrentOperatorId;
                    vdriveFile.FileCurrentOperatorName = protectedFileObject.FileCurrentOperatorName;
                    vdriveFile.FileArchiveTime = protectedFileObject.FileArchiveTime;
                }
            }

            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
        }

        public void CheckOutFileVersion(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            var token = WebsiteUtility.CurrentUserToken;
            var userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            var userName = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserLoginName(token);
            int resultCode;
            MelvoZa.Document.IEDoc2File file;
            resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file);
            if (resultCode != BusinessDataConsts.SUCCESS)
            {
                result["result"] = BusinessDataConsts.ERROR;
            }
            if (file == null)
            {
                result["result"] = 601;
                return;
            }

            List<Dictionary<string, object>> shortcutList;
            WebsiteUtility.Instance.DocumentManagement.GetShortcutByScObjId(file.FileId, out shortcutList);
            foreach (var shotcut in shortcutList)
            {
                WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(token, int.Parse(shotcut["fileId"].ToString()));
            }
            resultCode = WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(token, fileId);
            result["file"] = MelvoZa.AppService.Core.Common.FileUtils.MapEdoc2File2DictForFileVersion(token, fileId);
            result["result"] = resultCode;
        }

        public void CheckInFile(Dictionary<string, object> result)
        {
            //从url中获取token
            var token = PageHelper.GetRequestValue("token");
            //从表单中获取fileId
            var fileId = PageHelper.GetFormValue("fileId", 0);
            //检入备注
            var checkInRemark = MelvoZa.Common.Cryptography.DecodingFromBase64(PageHelper.GetRequestValue("remark"));

            Core.Model.VDriveModels.ResultInfo vdriveFile = new Core.Model.VDriveModels.ResultInfo();
            vdriveFile.Message = string.Empty;
            int resultCode = BusinessDataConsts.ERROR;
            try
            {
                MelvoZa.Document.IEDoc2File file = null;
                resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file);//个人云盘文件检出状态检查
                if (resultCode == BusinessDataConsts.SUCCESS)
                {
                    List<Dictionary<string, object>> shortcutList;
                    WebsiteUtility.Instance.DocumentManagement.GetShortcutByScObjId(file.FileId, out shortcutList);
                    foreach (var shotcut in shortcutList)
                    {
                        WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(token, checkInRemark, int.Parse(shotcut["fileId"].ToString()));
                    }

                    resultCode = WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(token, checkInRemark, fileId);
                }
            }
            catch (Exception e)
            {
                resultCode = BusinessDataConsts.ERROR;
                vdriveFile.Message = e.ToString();
            }
            finally
            {
                vdriveFile.ResultCode = resultCode;
            }
            result["file"] = MelvoZa.AppService.Core.Common.FileUtils.MapEdoc2File2DictForFileVersion(token, fileId);

            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
        }
        /// <summary>
        /// 整目录统一检入
        /// </summary>
        /// <param name="result"></param>
        public void CheckInFilesAsync(Dictionary<string, object> result)
        {
            //从url中获取token
            var token = PageHelper.GetRequestValue("token");
            //从表单中获取fileId
            var fileIds = PageHelper.GetFormValue("fileIds");
            IEnumerable<int> arrayFileIds = fileIds.Split(",", StringSplitOptions.RemoveEmptyEntries).Distinct().Select(x => int.Parse(x));
            var resultInfo = new Core.Model.VDriveModels.ResultInfo() { ResultCode = BusinessDataConsts.SUCCESS };

            if (!arrayFileIds.Any() || arrayFileIds.Count() <= 0)
            {
                resultInfo.ResultCode = 9;
                result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(resultInfo);
                return;
            }

            Task.Run(() =>
            {
                foreach (var fileId in arrayFileIds)
                {
                    try
                    {
                        MelvoZa.Document.IEDoc2File file = null;
                        //个人云盘文件检出状态检查
                        if (WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file) ==
                            BusinessDataConsts.SUCCESS)
                        {
                            List<Dictionary<string, object>> shortcutList;
                            WebsiteUtility.Instance.DocumentManagement.GetShortcutByScObjId(file.FileId,out shortcutList);
                            foreach (var shotcut in shortcutList)
                            {
                                WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(token, string.Empty, int.Parse(shotcut["fileId"].ToString()));
                            }
                            WebsiteUtility.Instance.EDoc2FileManagement.CheckInFileVersion(token, string.Empty, fileId);
                        }
                    }
                    catch(Exception ex)
                    {
                        LogManager.Error($"VDrive CheckInFilesAsync => fileid{fileId}=>", ex.Message);
                    }
                }
            });
            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(resultInfo);
        }

        private DateTime GetStringValue(string str, DateTime defaultValue)
        {
            /* 说明： 
             *  1、该方法由文件夹增量同步方法使用； 
             *  2、请求参数使用了每个文件对象的FileModifyTime字段，该字段是确认到毫秒的时间戳；
             *  3、故而本方法在时间格式化的时候保留“yyyy-MM-dd HH:mm:ss.fff”保留到毫秒；
            */
            if (string.IsNullOrEmpty(str)) { return defaultValue; }
            DateTime date;
            //20200908114639761
            if (!DateTime.TryParseExact(str, "yyyyMMddHHmmssfff", null, System.Globalization.DateTimeStyles.None, out date))
            { return defaultValue; }
            return date;
        }


        public void GetFileDifferenceByTime_ForVdriveSync(Dictionary<string, object> result)
        {
            //Token
            var token = PageHelper.GetRequestValue("token");
            //folderId
            var folderId = PageHelper.GetFormValue("folderId", 0);
            //增量开始时间
            var datetime = PageHelper.GetRequestValue("dateTime");
            var pageIndex = PageHelper.GetFormValue("pageIndex", 1);
            var pageSize = PageHelper.GetFormValue("pageSize", 20);
            
            VDDiffResultInfo vdriveFile = new VDDiffResultInfo();
            if (folderId <= 0)
            {
                vdriveFile.ResultCode = 801;
            }
            else
            {
                DateTime analysisDateTime = GetStringValue(datetime, DateTime.MaxValue.Date);
                IList<SynWatchFile> fileObjs;
                DateTime diffTime;
                int fileCount;
                var resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileDifferenceByTime_ForVdrive(token, folderId, analysisDateTime, pageIndex, pageSize, out fileCount, out diffTime, out fileObjs);
                vdriveFile.ResultCode = resultCode;
                vdriveFile.Count = fileCount;
                vdriveFile.SynWatchFileList = fileObjs;
                vdriveFile.DiffTime = diffTime.ToString("yyyyMMddHHmmssfff");
            }
            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
        }


        /// <summary>
        /// 个人云盘/机构云盘 文件夹下增量差异
        /// </summary>
        public void GetFileDifferenceByTime_ForVdrive(Dictionary<string, object> result)
        {
            //Token
            var token = PageHelper.GetRequestValue("token");
            //folderId
            var folderId = PageHelper.GetFormValue("folderId", 0);
            //增量开始时间
            var datetime = PageHelper.GetRequestValue("dateTime");
            var pageIndex = PageHelper.GetFormValue("pageIndex", 1);
            var pageSize = PageHelper.GetFormValue("pageSize", 20);
            DiffResultInfo vdriveFile = new DiffResultInfo();
            if (folderId <= 0)
            {
                vdriveFile.ResultCode = 801;
            }
            else
            {
                DateTime analysisDateTime = GetStringValue(datetime, DateTime.MaxValue.Date);
                IList<object> changeFileObjs = new List<object>();
                IList<object> changeFolderObjs = new List<object>();
                DateTime diffTime;
                int count, folderChildFilesCount, folderChildFoldersCount;
                var resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileDifferenceByTime_ForVdrive(token, folderId,analysisDateTime, pageIndex, pageSize, out count, out folderChildFilesCount,out folderChildFoldersCount, out diffTime, out changeFileObjs, out changeFolderObjs);
                vdriveFile.ResultCode = resultCode;
                vdriveFile.Count = count;
                vdriveFile.DiffTime = diffTime.ToString("yyyyMMddHHmmssfff");
                vdriveFile.FolderChildFilesCount = folderChildFilesCount;
                vdriveFile.FolderChildFoldersCount = folderChildFoldersCount;
                vdriveFile.ChangeFileList = changeFileObjs;
                vdriveFile.ChangeFolderList = changeFolderObjs;
            }
            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
        }

        /// <summary>
        /// 个人云盘/机构云盘 文件夹下增量差异
        /// </summary>
        /// <param name="result"></param>
        public void GetFileDifferenceByFolderId_ForVdrive(Dictionary<string, object> result)
        {
            //Token
            var token = PageHelper.GetRequestValue("token");
            //folderId
            var folderId = PageHelper.GetFormValue("folderId", 0);
            //增量开始时间
            var datetime = PageHelper.GetRequestValue("dateTime");
            //增量结束时间
            var enddatetime = PageHelper.GetRequestValue("enddateTime");
            var pageIndex = PageHelper.GetFormValue("pageIndex", 1);
            var pageSize = PageHelper.GetFormValue("pageSize",500);

            Core.Model.VDriveModels.Document.DiffResultInfo vdriveFile = new Core.Model.VDriveModels.Document.DiffResultInfo();
            if (folderId <= 0)
            {
                vdriveFile.ResultCode = 801;
            }
            else
            {
                DateTime analysisDateTime = GetStringValue(datetime, DateTime.MaxValue.Date);
                DateTime analysisEndDateTime = GetStringValue(enddatetime, DateTime.Now);
                IList<object> changeFileObjs = new List<object>();
                IList<object> changeFolderObjs = new List<object>();
                DateTime diffTime,chageEndDiffTime;
                int count, folderChildFilesCount, folderChildFoldersCount;
                int resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileDifferenceByFolderId_ForVdrive(token, folderId, analysisDateTime, analysisEndDateTime, pageIndex,pageSize, out count, out folderChildFilesCount,out folderChildFoldersCount, out diffTime, out chageEndDiffTime, out changeFileObjs, out changeFolderObjs);
                vdriveFile.ResultCode = resultCode;
                vdriveFile.Count = count;
                vdriveFile.DiffTime = diffTime.ToString("yyyyMMddHHmmssfff");
                vdriveFile.EndDiffTime = chageEndDiffTime.ToString("yyyyMMddHHmmssfff");
                vdriveFile.FolderChildFilesCount = folderChildFilesCount;
                vdriveFile.FolderChildFoldersCount = folderChildFoldersCount;
                vdriveFile.ChangeFileList = changeFileObjs;
                vdriveFile.ChangeFolderList = changeFolderObjs;
            }
           
            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
        }

        /// <summary>
        /// 根据文件名称和父Id取文件
        /// </summary>
        public void GetFileByName(Dictionary<string, object> result)
        {
            //从url中获取token
            var token = PageHelper.GetRequestValue("token");
            //从表单中获取folderId
            var folderId = PageHelper.GetFormValue("folderId", 0);
            var fileName = PageHelper.GetRequestValue("fileName");
            Core.Model.VDriveModels.Document.FileResultInfo vdriveFile = new Core.Model.VDriveModels.Document.FileResultInfo();
            vdriveFile.Message = string.Empty;
            int resultCode = BusinessDataConsts.ERROR;

            try
            {
                BuilderInfoUtil bu = new BuilderInfoUtil();
                MelvoZa.Document.IEDoc2File file;
                resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileByName(token, folderId, fileName, out file);
                if (file != null && resultCode == BusinessDataConsts.SUCCESS)
                {
                    bu.FileToResultInfo(file, vdriveFile, token);
                    int permission;
                    WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, file.FileId, out permission);
                    vdriveFile.Permission = permission;
                    vdriveFile.FileModifyOperatorName = vdriveFile.FileModifyOperatorName;
                    vdriveFile.FileCreateOperatorName = vdriveFile.FileCreateOperatorName;
                }
                if (file == null) resultCode = 601;

            }
            catch (Exception e)
            {
                resultCode = BusinessDataConsts.ERROR;
                vdriveFile.Message = e.ToString();
            }
            finally
            {
                vdriveFile.ResultCode = resultCode;
            }

            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(vdriveFile);
        }

        public void GetFileLastVersionFeatures(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            //从请求中获取fileId
            var fileId = PageHelper.GetRequestValue("fileId");
            MelvoZa.Document.IEDoc2File file;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(int.Parse(fileId), out file);
            result["Result"] = BusinessDataConsts.SUCCESS;
           int fileVersionId=0;
            if (file != null)
            {
                try
                {
                    fileVersionId=file.FileLastVerId;
                    MelvoZa.Document.IEDoc2FileVer fileVersion;
                    var code1 = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVersionId, out fileVersion);
                    if (code1 != BusinessDataConsts.SUCCESS)
                    {
                        result["Result"] = code1;
                        return;
                    }

                    if (fileVersion.File_Size == 0)
                    {
                        result["Result"] = BusinessDataConsts.SUCCESS;
                        result["features"] = "d41d8cd98f00b204e9800998ecf8427e";
                        //空文件固定返回0字节内容的MD5值
                        LogManager.Info("GetFileLastVersionFeatures", $"fileVerId:{fileVersionId},固定返回0字节md5");
                        return;
                    }

                    #region 文件最新版本MD5值优先从DMS数据表中获取
                    IList<FDFSFileStorageInfo> fileStorageList;
                    WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVersionId, out fileStorageList);
                    if (fileStorageList.Count > 0)
                    {
                        var filestroageMd5Info = fileStorageList.FirstOrDefault(s => !string.IsNullOrEmpty(s.FileMd5));
                        if (filestroageMd5Info != null)
                        {
                            result["features"] = filestroageMd5Info.FileMd5 ?? "";
                            return;
                        }
                    }
                    #endregion

                    var fileAgent = MelvoZa.FileAgent.FileAgentBase.Create(MelvoZa.FileAgent.FA.FAInstance,
                     WebsiteUtility.Instance);
                    MelvoZa.RuleStorageService.RuleStorageResult downloadRuleResult;
                    WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(token, fileVersionId, out downloadRuleResult);
                    if (downloadRuleResult.RuleStorageCode != MelvoZa.RuleStorageService.RuleStorageCode.Sucess)
                    {
                        if (downloadRuleResult.DmsErrorCode != 0)
                        {
                            result["Result"] = downloadRuleResult.DmsErrorCode;
                        }
                        else
                        {
                            result["Result"] = 4215;
                            result["errorMsg"] = downloadRuleResult.RuleStorageCode.ToString();
                        }
                        return;
                    }
                    MelvoZa.FDFS.FileStorageType type = MelvoZa.FDFS.FileStorageType.Upload;
                    var input = new MelvoZa.FileAgent.FAInput(fileVersionId, type, downloadRuleResult, fileVersion.File_VerName);
                    var agentResult = fileAgent.GetMd5CodeAsync(input).Result;
                    if (agentResult.IsSuccess)
                    {
                        string res = agentResult.MD5Code ?? "";
                        result["features"] = res;
                    }
                    else
                    {
                        result["Result"] = BusinessDataConsts.ERROR;
                        result["errorMsg"] = agentResult.Reason;
                    }
                }
                catch (Exception e)
                {
                    result["Result"] = BusinessDataConsts.ERROR;
                    result["errorMsg"] = e.Message;
                    result["features"] = string.Empty;
                    LogManager.Error("GetFileLastVersionFeatures", $"fileId:{fileId},fileVerId:{fileVersionId}", e.ToString());
                }
            }
        }

        public void GetFilesByIds(Dictionary<string, object> result)
        {
            //从url中获取token
            var token = PageHelper.GetRequestValue("token");
            //从请求中获取fileIds
            var ids = PageHelper.GetRequestValue("fileIds");
            var folderIds = PageHelper.GetRequestValue("folderIds");
            int resultCode = BusinessDataConsts.ERROR;
            string errorDesc = "";
            List<Core.Model.VDriveModels.Document.DocumentInfo> documents = new List<Core.Model.VDriveModels.Document.DocumentInfo>();
            try
            {
                ObjectUtil ou = new ObjectUtil();
                var idStringList = ou.IdListStringToList(ids, ",");
                List<MelvoZa.Document.IEDoc2File> fileList;

                resultCode = WebsiteUtility.Instance.DocumentManagement.GetFilesByIds(token, idStringList, out fileList);
                if (resultCode == BusinessDataConsts.SUCCESS)
                {
                    BuilderInfoUtil bu = new BuilderInfoUtil();
                    documents = bu.FileListToDocumentList(fileList, null);
                }
            }
            catch (Exception e)
            {
                resultCode = BusinessDataConsts.ERROR;
                errorDesc = e.ToString();
            }
            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(new { resultCode, errorDesc, documents = documents });
        }

        public void GetFileVersionStrategy(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            var fileId = PageHelper.GetFormValue("fileId", 0);
            VersionStrategyResult versionStrategyResult = new VersionStrategyResult();

            MelvoZa.Document.IEDoc2File file;
            var resultCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out file);

            if (resultCode == BusinessDataConsts.SUCCESS)
            {
                MelvoZa.Document.IVersionStrategy versionStrategy = WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(file.ParentFolderId);

                FileVersionStrategy fileVersionStrategy = new FileVersionStrategy()
                {
                    MainVersionCount = versionStrategy.MainVersionCount,
                    NeedApprove = versionStrategy.NeedApprove,
                    StrategyEnableMetaVer = versionStrategy.StrategyEnableMetaVer,
                    SubVersionCount = versionStrategy.SubVersionCount,
                    OverlayStrategy = versionStrategy.OverlayStrategy,
                };

                //流程归档文件不允许升版
                if (file.FileState == 16)
                {
                    fileVersionStrategy.VersionType = 0;
                }
                else
                {
                    fileVersionStrategy.VersionType = versionStrategy.VersionType;
                }

                versionStrategyResult.ReturnValue = fileVersionStrategy;
            }
            versionStrategyResult.ResultCode = resultCode;
            result["Result"] = Newtonsoft.Json.JsonConvert.SerializeObject(versionStrategyResult);
        }

        /// <summary>
        /// 文件版本文件特征信息
        /// </summary>
        /// <param name="result"></param>
        public void GetFileVerByIdVersionFeatures(Dictionary<string, object> result)
        {
            try
            {
                //从请求中获取fileVerId
                var token = PageHelper.GetRequestValue("token");
                var fileVerId = Convert.ToInt32(PageHelper.GetRequestValue("fileVerId").ToString());
                //通过fileVerId获取文件版本
                MelvoZa.Document.IEDoc2FileVer fileVersion;
                var operateCode = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, out fileVersion);

                if (operateCode != BusinessDataConsts.SUCCESS)
                {
                    result["Result"] = operateCode;
                    return;
                }

                //如果该文件的MD5值已存在数据库直接从数据库中获取
                IList<FDFSFileStorageInfo> fileStorageInfo;
                WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, out fileStorageInfo);
                var firstStorageInfo = fileStorageInfo.FirstOrDefault();
                if (firstStorageInfo != null && (!string.IsNullOrEmpty(firstStorageInfo.FileMd5)))
                {
                    result["features"] = firstStorageInfo.FileMd5.ToUpper();
                    return;
                }

                var fileAgent = MelvoZa.FileAgent.FileAgentBase.Create(MelvoZa.FileAgent.FA.FAInstance, WebsiteUtility.Instance);
                MelvoZa.RuleStorageService.RuleStorageResult downloadRuleResult;

                WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(token, fileVerId, out downloadRuleResult);

                if (downloadRuleResult.RuleStorageCode != MelvoZa.RuleStorageService.RuleStorageCode.Sucess)
                {
                    if (downloadRuleResult.DmsErrorCode != 0)
                    {
                        result["Result"] = downloadRuleResult.DmsErrorCode;
                    }
                    else
                    {
                        result["Result"] = 4215;
                        result["errorMsg"] = downloadRuleResult.RuleStorageCode.ToString();
                    }
                    return;
                }

                MelvoZa.FDFS.FileStorageType type = MelvoZa.FDFS.FileStorageType.Upload;
                var input = new MelvoZa.FileAgent.FAInput(fileVerId, type, downloadRuleResult, fileVersion.File_VerName);
                var agentResult = fileAgent.GetMd5CodeAsync(input).Result;

                string res = agentResult.MD5Code ?? "";
                result["features"] = res;
            }
            catch (Exception ex)
            {
                result["Result"] = BusinessDataConsts.ERROR;
                result["errorMsg"] = ex.StackTrace;
                LogManager.Error("GetFileVerByIdVersionFeatures", ex.ToString());
            }
        }

        /// <summary>
        /// 按id获取文件在服务器上的真实全路径
        /// </summary>
        public void GetFilePathById(Dictionary<string, object> result)
        {
            var token = PageHelper.GetRequestValue("token");
            var fileId = PageHelper.GetFormValue("fileId", 0);
            int permission;
            var resultCode = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out permission);
            if (resultCode != BusinessDataConsts.SUCCESS || permission == 0)
            {
                result["Result"] = string.Empty;
                return;
            }
            string actualFilePath = WebsiteUtility.Instance.DocumentManagement.GetActualFilePath(fileId);
            result["Result"] = actualFilePath;
        }
    }
}
