using MelvoZa.Region;
using MelvoZa.Common;
using MelvoZa.Common.HttpRequest;
using MelvoZa.Conversion;
using MelvoZa.Core;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.ICore;
using MelvoZa.Mail;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using MelvoZa.Website.Core;
using MelvoZa.Website.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DrawingCore;
using System.IO;
using System.Linq;
using System.Text;
using MelvoZa.Website;
using System.Security.Cryptography;
using MelvoZa.Services;
using MelvoZa.FileConflict;
using MelvoZa.Api.Region;
using Newtonsoft.Json;
using MelvoZa.MetaData;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 文件管理器
    /// </summary>
    public class FileManager : RichClientControl
    {
        /// <summary>
        /// 从文件对象中获取文件的部分属性
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetDictionaryFromFile(IEDoc2File file)
        {
            return new Dictionary<string, object>()
            {
                ["file_id"] = file.FileId,
                ["file_name"] = file.FileName
            };
        }

        /// <summary>
        /// 根据文件名和文件夹ID判断文件名是否已经存在
        /// </summary>
        /// <param name="result"></param>
        private void ExistsFile(Dictionary<string, object> result)
        {
            int folderId;
            int.TryParse((string)this.Context.Request.Form["folder_id"], out folderId);
            string fileName = Context.Request.Form["file_name"];
            string token = WebsiteUtility.CurrentUserToken;
            int fileId;
            bool fileExists;
            fileId = WebsiteUtility.Instance.DocumentManagement.ExistsFile(token, folderId, fileName, out fileExists);
            result["isExist"] = fileExists;
            result["file_exists"] = fileExists;
            result["fileId"] = fileId;

            result["result"] = 0;
        }

        /// <summary>
        /// 根据邮件邮件编号查询邮件附件中关联的文件
        /// </summary>
        /// <param name="result"></param>
        public void GetFilesBySentEmailCode(Dictionary<string, object> result)
        {
            if (Context.Request.Form["emailCode"].ToString() != null)
            {
                string emailCode = Context.Request.Form["emailCode"].ToString();
                var sendFilesList = new List<Dictionary<string, object>>();
                List<SendFileAttachment> fileAttachmentList;
                WebsiteUtility.Instance.MailManagement.GetSendFileAttachmentList(WebsiteUtility.CurrentUserToken, emailCode, out fileAttachmentList);
                foreach (var sendFileAttachment in fileAttachmentList)
                {
                    var sendFilesDic = GetSendFilesDic(sendFileAttachment);
                    if (sendFilesDic != null)
                    {
                        sendFilesList.Add(sendFilesDic);
                    }
                }
                result["sentFiles"] = sendFilesList;
            }
            else
            {
                result["sentFiles"] = null;
            }
        }

        /// <summary>
        /// 获取文件实体
        /// </summary>
        /// <param name="result"></param>
        public void GetFileById(Dictionary<string, object> result)
        {
            string fileId = (string)Context.Request.Form["fileId"];
            if (!string.IsNullOrEmpty(fileId))
            {
                IEDoc2File file = null;
                int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(
                    WebsiteUtility.CurrentUserToken, int.Parse(fileId), out file);
                if (nResult == 0)
                {
                    var fileDic = new Dictionary<string, object>();
                    fileDic.Add("FileName", file.FileName);
                    fileDic.Add("FileCurCode", file.FileCurCode);
                    fileDic.Add("FileState", file.FileState);
                    fileDic.Add("CurrentVersion", file.FileCurVerNumStr);
                    fileDic.Add("FileTotalSize", file.FileTotalSize);
                    fileDic.Add("FileModifyTime", file.FileModifyTime);
                    fileDic.Add("FileCurVerNumStr", file.FileCurVerNumStr);
                    fileDic.Add("FileCurRemark", file.FileCurRemark);
                    fileDic.Add("FileCreateTime", file.FileCreateTime);
                    fileDic.Add("FileCurVerId", file.FileCurVerId);
                    fileDic.Add("FileExtName", file.FileExtName);
                    fileDic.Add("FileCurSize", file.FileCurSize);
                    fileDic.Add("FileLastVerNumStr", file.FileLastVerNumStr);
                    fileDic.Add("FileModifyOperator", file.FileModifyOperator);
                    fileDic.Add("ParentFolderId", file.ParentFolderId);
                    fileDic.Add("FileLastVerId", file.FileLastVerId);
                    fileDic.Add("FileLastSize", file.FileLastSize);
                    fileDic.Add("FileCipherText", file.FileCipherText);
                    fileDic.Add("FileLastVerExtName", file.FileLastVerExtName);
                    fileDic.Add("FileModifyOperatorName", file.FileModifyOperatorName);
                    fileDic.Add("FileCreateOperatorName", file.FileCreateOperatorName);
                    fileDic.Add("IsDeleted", file.IsDeleted);
                    fileDic.Add("IndexState", file.IndexState);
                    fileDic.Add("FilePath", file.FilePath);
                    fileDic.Add("SecurityLevelId", file.SecurityLevelId);
                    fileDic.Add("SecurityLevelName", file.SecurityLevelName);
                    fileDic.Add("FileCreateOperator", file.FileCreateOperator);
                    result.Add("file", fileDic);
                    result.Add("result", 0);
                }
                else
                {
                    result.Add("result", nResult);
                }
            }
            else
            {
                result.Add("result", 1);
            }
        }

        /// <summary>
        /// 根据邮件邮件编号查询邮件附件中关联的文件
        /// </summary>
        /// <param name="emailCode"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetFilesBySentEmailCode(string emailCode)
        {
            if (!string.IsNullOrEmpty(emailCode))
            {
                var sendFilesList = new List<Dictionary<string, object>>();
                List<SendFileAttachment> fileAttachmentList;
                WebsiteUtility.Instance.MailManagement.GetSendFileAttachmentList(WebsiteUtility.CurrentUserToken, emailCode, out fileAttachmentList);
                foreach (var sendFileAttachment in fileAttachmentList)
                {
                    var sendFilesDic = GetSendFilesDic(sendFileAttachment);
                    if (sendFilesDic != null)
                    {
                        sendFilesList.Add(sendFilesDic);
                    }
                }
                return sendFilesList;
            }
            return null;
        }

        private static Dictionary<string, object> GetSendFilesDic(SendFileAttachment sendFileAttachment)
        {
            if (sendFileAttachment == null) return null;
            var sendFilesDic = new Dictionary<string, object>();
            if (sendFileAttachment.AttachType == SendFileAttachType.File)
            {
                sendFilesDic["fileName"] = sendFileAttachment.FileName;
                sendFilesDic["fileSize"] = sendFileAttachment.FileSize;
                sendFilesDic["fileVersion"] = sendFileAttachment.FileVersionId;
                sendFilesDic["modifyTime"] = sendFileAttachment.ModifyTime;
                sendFilesDic["permission"] = sendFileAttachment.Permission;
                sendFilesDic["fileId"] = sendFileAttachment.FileId;
                sendFilesDic["remark"] = sendFileAttachment.Remark;
            }
            return sendFilesDic;
        }

        /// <summary>
        /// 获取文件模板
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileTemplate(Dictionary<string, object> result)
        {
            string templateName = (string)Context.Request.Form["templateName"];
            List<IFileTemplate> fileTemplateList;
            if (templateName == null || templateName == "")
            {
                WebsiteUtility.Instance.DocumentManagement.GetFileTemplates(WebsiteUtility.CurrentUserToken, out fileTemplateList);
            }
            else
            {
                WebsiteUtility.Instance.DocumentManagement.SearchFileTemplates(WebsiteUtility.CurrentUserToken, templateName, out fileTemplateList);
            }
            result["FileTemplates"] = ChangeFileTemplateListToDictionary(fileTemplateList);
        }

        private List<Dictionary<string, object>> ChangeFileTemplateListToDictionary(List<IFileTemplate> fileTemplateList)
        {
            if (fileTemplateList == null || fileTemplateList.Count == 0)
            {
                return null;
            }
            List<Dictionary<string, object>> pDictionaryList = new List<Dictionary<string, object>>();
            foreach (var fileTemplate in fileTemplateList)
            {
                var iDictionary = new Dictionary<string, object>();
                iDictionary.Add("FileName", fileTemplate.FileName);
                iDictionary.Add("IsSystem", fileTemplate.IsSystem);
                iDictionary.Add("TemplateName", fileTemplate.TemplateName);
                string strInstanceName = WebsiteUtility.InstanceName;
                string strFolderPath = "~/FileTemplates/" + strInstanceName;
                strFolderPath = Path.Combine(AppContext.BaseDirectory, strFolderPath + "/" + fileTemplate.FileName);
                if (File.Exists(strFolderPath))
                {
                    iDictionary.Add("JudgeFileExist", 1);
                }
                else
                {
                    iDictionary.Add("JudgeFileExist", 0);
                }
                iDictionary.Add("TempCodeRules", fileTemplate.TempCodeRules);
                iDictionary.Add("CfgXml", fileTemplate.CfgXml);
                pDictionaryList.Add(iDictionary);
            }
            return pDictionaryList;
        }

        /// <summary>
        /// 删除文件模板
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteFileTemplate(Dictionary<string, object> result)
        {
            string templateNames = (string)Context.Request.Form["templateNames"];
            string fileNames = (string)Context.Request.Form["fileNames"];
            if (string.IsNullOrEmpty(templateNames))
            {
                return;
            }
            try
            {
                string[] templateList = templateNames.Split(',');
                string[] fileNameList = fileNames.Split(',');

                int deleteResult = 0;

                var results = new List<Dictionary<string, object>>();
                for (int i = 1; i < templateList.Length; i++)
                {
                    deleteResult = WebsiteUtility.Instance.DocumentManagement.DeleteFileTemplate(WebsiteUtility.CurrentUserToken, templateList[i]);
                    if (deleteResult == 0)
                    {
                        string strInstanceName = WebsiteUtility.InstanceName;
                        string strFolderPath = "~/FileTemplates/" + strInstanceName;
                        string templateFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, strFolderPath))
                            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        strFolderPath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, strFolderPath + "/" + fileNameList[i]));
                        if (strFolderPath.StartsWith(templateFolder, StringComparison.Ordinal))
                        {
                            File.Delete(strFolderPath);
                        }
                    }
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic["templateName"] = templateList[i];
                    dic["nResult"] = deleteResult;
                    results.Add(dic);
                }
                result["result"] = results;
            }
            catch (Exception ex)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// 获取在线编辑文件内容
        /// </summary>
        /// <param name="result"></param>
        protected void GetHtmlFileTemplateContentByName(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            WebsiteUtility.Instance.DocumentManagement.GetFileById(WebsiteUtility.CurrentUserToken, fileId, out IEDoc2File file);
            int nResult = WriteFile(file, @"temp/fileTempCreateOnline", out string errorString, out string strFilePath);
            if (nResult != 0)
            {
                result["result"] = nResult;
                result["errorString"] = errorString;
                return;
            }
            StreamReader sr = null;
            string fileContent = "";
            try
            {
                sr = new StreamReader(strFilePath, System.Text.Encoding.UTF8);
                fileContent = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                sr?.Close();
            }
            finally
            {
                sr?.Close();
            }
            string strTitle;
            int index1 = fileContent.IndexOf("<title>");
            if (index1 == -1)
            {
                index1 = fileContent.IndexOf("<TITLE>");
            }
            int index2 = fileContent.IndexOf("</title>");
            if (index2 == -1)
            {
                index2 = fileContent.IndexOf("</TITLE>");
            }
            if ((index1 != -1) && (index2 != -1))
            {
                strTitle = fileContent.Substring(index1 + 7, index2 - index1 - 7);
            }
            else
            {
                strTitle = "";
            }
            string strBody;
            int index3 = fileContent.IndexOf("<body>");
            if (index3 == -1)
            {
                index3 = fileContent.IndexOf("<BODY>");
            }
            int index4 = fileContent.IndexOf("</body>");
            if (index4 == -1)
            {
                index4 = fileContent.IndexOf("</BODY>");
            }
            if ((index3 != -1) && (index4 != -1))
            {
                strBody = fileContent.Substring(index3 + 6, index4 - index3 - 6);
            }
            else
            {
                strBody = "";
            }
            result["titleContent"] = strTitle;
            result["bodyContent"] = strBody;
            result["result"] = nResult;
        }

        protected void GetOfficeFileTemplatePath(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);

            WebsiteUtility.Instance.DocumentManagement.GetFileById(WebsiteUtility.CurrentUserToken, fileId, out IEDoc2File file);
            int nResult = WriteFile(file, @"temp/fileTempCreateOnline", out string errorString, out string strFilePath);
            if (nResult != 0)
            {
                result["result"] = nResult;
                result["errorString"] = errorString;
                return;
            }
            int lastIndex = strFilePath.LastIndexOf("\\");
            string temFileName = strFilePath.Substring(lastIndex + 1, strFilePath.Length - lastIndex - 1);
            string clientPath = "temp/fileTempCreateOnline/" + temFileName;
            result["clientFilePath"] = clientPath;
            result["result"] = nResult;
        }


        /// <summary>
        /// 根据文件id获取文件编码规则
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileTempCodeGenRulesById(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            List<Dictionary<string, object>> codeRules;
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileTempCodeGenRulesById(WebsiteUtility.CurrentUserToken, fileId, out string strCodeRules, out codeRules);
            result["result"] = nResult;
            result["codeRules"] = codeRules;
            result["strCodeRules"] = strCodeRules;
        }

        /// <summary>
        /// 区分类内子类
        /// </summary>
        /// <param name="result"></param>
        protected void XMLOBJchanger(Dictionary<string, object> result)
        {
            string resultArry = (string)Context.Request.Form["resultArry"];
            MetaAttrConfig xmlobj = Utils.SerializeHelper.FromXml<MetaAttrConfig>(resultArry);
            result["xmlobj"] = xmlobj;
        }

        /// <summary>
        /// 设置文件生成规则
        /// </summary>
        /// <param name="result"></param>
        protected void SetFileTemplateCodeGenRules(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            string tempCodeGenRules = (string)Context.Request.Form["tempCodeGenRules"];
            int nResult = WebsiteUtility.Instance.DocumentManagement.SetFileTemplateCodeGenRules(WebsiteUtility.CurrentUserToken, fileId, tempCodeGenRules);
            result["result"] = nResult;
        }

        /// <summary>
        /// 获取缩略图页面, 如果生成不成功, 返回生成中页面
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileThumbnailByFileId(Dictionary<string, object> result)
        {
            int fileId = int.Parse(PageHelper.GetRequestValue("fileId"));
            string guidstring = WebsiteUtility.Instance.DocumentManagement.GetFileThumbnailByFileId(fileId);
            result["guidstring"] = guidstring;
        }


        /// <summary>
        /// 获取预览图片的路径和大小
        /// </summary>
        /// <param name="result"></param>
        protected void GetImageUrlAndSize(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            bool isPdf= Convert.ToBoolean((string)Context.Request.Form["isPdf"]);
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(WebsiteUtility.CurrentUserToken, fileId, out IEDoc2File file);
            if (nResult != 0)
            {
                result["result"] = nResult;
                return;
            }
            int nFileLastVerId = file.FileLastVerId;
            char[] fileLastVerIdChars = nFileLastVerId.ToString("x").ToCharArray();

            string[] previewReslutFolder = new string[fileLastVerIdChars.Length];

            for (int i = 0; i < fileLastVerIdChars.Length; i++)
            {
                previewReslutFolder[i] = fileLastVerIdChars[i].ToString();
            }

            string previewFilePath;
            if (isPdf)
            {
                previewFilePath = "../Preview/" + string.Join("/", previewReslutFolder) + "/" + nFileLastVerId.ToString() + "_0001_l.jpg";
                var image = System.DrawingCore.Image.FromFile(Path.Combine(AppContext.BaseDirectory, previewFilePath));
                var imageHeight = image.Height.ToString();
                var imageWidth = image.Width.ToString();
                result["height"] = imageHeight;
                result["width"] = imageWidth;
            }else
            {
                previewFilePath = string.Format("../Renderers/GetFileRawData.aspx?x={0},{1},{2}", file.FileId, nFileLastVerId, WebsiteUtility.CurrentUserToken);
            }

            result["previewFilePath"] = previewFilePath;   
            result["result"] = nResult;
        }

        /// <summary>
        /// 将文件读入指定路径
        /// </summary>
        /// <param name="file"></param>
        /// <param name="strFolderPath"></param>
        /// <param name="errorString"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private int WriteFile(IEDoc2File file, string strFolderPath, out string errorString, out string filePath)
        {
            errorString = "";
            string fullFolderPath = Path.Combine(AppContext.BaseDirectory, strFolderPath);
            if (!Directory.Exists(fullFolderPath))
            {
                Directory.CreateDirectory(fullFolderPath);
            }
            string strFilePath = Path.Combine(AppContext.BaseDirectory, strFolderPath + @"\");
            DeleteFolder(fullFolderPath);
            //创建临时文件
            string tempFilePath = Guid.NewGuid().ToString() + file.FileLastVerExtName;
            filePath = (strFilePath + tempFilePath);
            IEDoc2FileVer pFileVer = null;
            int nDownalodType = 0;
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetPhysicalFileVer
                (WebsiteUtility.CurrentUserToken, file.FileId, file.FileLastVerId, nDownalodType, out pFileVer);
            if (nResult != 0)
            {
                errorString = TranslateCreateFileErrorCode(nResult);
                return nResult;
            }

            try
            {
                return nResult;
            }
            catch (Exception e)
            {
                errorString = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// 根据文件扩展名获取该文件类型Media Type
        /// </summary>
        /// <param name="ext">文件扩展名ss</param>
        /// <returns></returns>
        public string GetContentType(string ext)
        {
            return "application/x-msdownload";
        }

        protected void MoveOldTempFile(Dictionary<string, object> result)
        {
        }

        private void DeleteFolder(string dir)
        {
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(d))
                {
                    FileInfo fi = new FileInfo(d);
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        fi.Attributes = FileAttributes.Normal;
                    if (fi.CreationTime <= DateTime.Now.AddMinutes(-60))
                    {
                        File.Delete(d);
                    }
                }
                else
                {
                    DeleteFolder(d);
                }
            }
        }

        private string TranslateCreateFileErrorCode(int nResult)
        {
            string errorString = "";
            switch (nResult)
            {
                case 700:// Error_CreateFileVersion = 700,
                    errorString = SR.GetString("Error_CreateFileVersion");
                    break;
                case 5:// Error_CreateFileUnauthorized = 5,
                    errorString = SR.GetString("Error_CreateFileUnauthorized");
                    break;
                case 610:// Error_FileNameDuplicated = 610,
                    errorString = SR.GetString("Error_FileNameDuplicated");
                    break;
                case 806:// Error_FolderNameDuplicated = 806,
                    errorString = SR.GetString("Error_FolderNameDuplicated");
                    break;
                case 801:// Error_FolderNotFound = 801,
                    errorString = SR.GetString("Error_FolderNotFound");
                    break;
                case 907:// Error_StorageDirectoryNotMatched = 907,
                    errorString = SR.GetString("Error_StorageDirectoryNotMatched");
                    break;
                case 611:// Error_FileExtensionForbidden = 611,
                    errorString = SR.GetString("Error_FileExtensionForbidden");
                    break;
                case 612:// Error_FileSpaceNotEnough = 612,
                    errorString = SR.GetString("Error_FileSpaceNotEnough");
                    break;
                case 617:// Error_FileSizeExceed = 617,
                    errorString = SR.GetString("Error_FileSizeExceed");
                    break;
                case 619:// Error_FileSizeExceedMaxFileSize = 619,
                    errorString = SR.GetString("Error_FileSizeExceedMaxFileSize");
                    break;
                case 618:// Error_FileSizeExceedMaxSpace = 618,
                    errorString = SR.GetString("Error_FileSizeExceedMaxSpace");
                    break;
                case 7:// Error_WrongFileNameFormat = 7,
                    errorString = SR.GetString("Error_WrongFileNameFormat");
                    break;
                default:
                    errorString = string.Format(SR.GetString("Error_CreateFileError"), nResult);
                    break;
            }
            return errorString;
        }

        /// <summary>
        /// 获取文件版本
        /// </summary>
        /// <param name="result"></param>
        public void GetFileVerById(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];
            if (!string.IsNullOrEmpty(fileVerId))
            {
                int nResult;
                IEDoc2FileVer fileVer;

                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(int.Parse(fileVerId), out fileVer);

                if (nResult == 0)
                {
                    var fileDic = new Dictionary<string, object>();
                    fileDic.Add("IsNewStorage", fileVer.IsNewStorage);
                    fileDic.Add("File_VerId", fileVer.File_VerId);
                    fileDic.Add("File_Id", fileVer.File_Id);
                    fileDic.Add("File_VerNum", fileVer.File_VerNum);
                    fileDic.Add("File_SubVerNum", fileVer.File_SubVerNum);
                    fileDic.Add("Dir_Id", fileVer.Dir_Id);
                    fileDic.Add("File_VerCode", fileVer.File_VerCode);
                    fileDic.Add("File_Remark", fileVer.File_Remark);
                    fileDic.Add("File_Size", fileVer.File_Size);
                    fileDic.Add("File_UpdateType", fileVer.File_UpdateType);
                    fileDic.Add("File_CreateType", fileVer.File_CreateType);
                    fileDic.Add("File_CreateTime", fileVer.File_CreateTime);
                    fileDic.Add("File_CreateOperator", fileVer.File_CreateOperator);
                    fileDic.Add("File_VerName", fileVer.File_VerName);
                    fileDic.Add("File_VerExtName", fileVer.File_VerExtName);
                    fileDic.Add("FilePhyStorageName", fileVer.FilePhyStorageName??"");
                    result.Add("fileVer", fileDic);
                    result.Add("result", 0);
                }
                else
                {
                    result.Add("result", nResult);
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }
        /// <summary>
        /// 更新文件版本某些属性
        /// </summary>
        /// <param name="result"></param>
        public void UpdateFileVerStorageInfo_FA(Dictionary<string, object> result)
        {
            int fileVerId = PageHelper.GetFormValue("fileVerId", 0);
            string filePhyStorageName = PageHelper.GetFormValue("filePhyStorageName", "");
            int dirId = PageHelper.GetFormValue("dirId", 0);
            
            if (fileVerId == 0 || string.IsNullOrEmpty(filePhyStorageName) || dirId == 0)
            {
                return;
            }
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FileVerManager.GetVersionByVerId(fileVerId, 2, out Data.DataEntities.DmsFileVerDataEntity file);
            file.DirId = dirId;
            file.FilePhyStorageName = filePhyStorageName;
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FileVerManager.UpdateFileVer(fileVerId, 2, file);
        }
        /// <summary>
        /// 获取文件快捷方式
        /// </summary>
        /// <param name="result"></param>
        public void GetShortCutInfo(Dictionary<string, object> result)
        {
            int shortCutId = PageHelper.GetFormValue("shortCutId", 0);
            int nResult = -1;
            if (shortCutId == 0)
            {
                result["result"] = nResult;
                return;
            }
            nResult = WebsiteUtility.Instance.DocumentManagement.GetShortcut(shortCutId, out Dictionary<string, object> info);
            if (nResult == 0)
            {
                result["info"] = info;
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 获取版本选项
        /// </summary>
        /// <param name="result"></param>
        public void GetVersionStrategy(Dictionary<string, object> result)
        {
            result["result"] = 1;
            string fileId = (string)Context.Request.Form["fileId"];

            int intFileId = 0;

            if (!int.TryParse(fileId, out intFileId))
            {
                result["errorString"] = "fileId format error";
                return;
            }
            string currentToken = WebsiteUtility.CurrentUserToken;

            try
            {
                IEDoc2File file = null;

                int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(currentToken, intFileId, out file);

                if (file != null && (file.FileState == (int)FileState.FILE_STATE_CAPTURE_DRAFT || nResult == 0))
                {
                    // 更新版本时 禁用 覆盖选项
                    IVersionStrategy strategy = WebsiteUtility.Instance.EDoc2FileManagement.GetVersionStrategy(file.ParentFolderId);
                    var resultStrategy = new Dictionary<string, object>()
                    {
                        ["MainVersionCount"] = strategy.MainVersionCount,
                        ["NeedApprove"] = strategy.NeedApprove,
                        ["StrategyEnableMetaVer"] = strategy.StrategyEnableMetaVer,
                        ["SubVersionCount"] = strategy.SubVersionCount,
                        ["OverlayStrategy"] = strategy.OverlayStrategy,
                        ["VersionType"] = file.FileState == (int)FileState.FILE_STATE_CAPTURE_DRAFT ? 0 : strategy.VersionType,
                    };
                    result["result"] = resultStrategy;
                }
            }
            catch (Exception ex)
            {
                result["errorString"] = ex;
            }
        }

        /// <summary>
        /// 检出文件
        /// </summary>
        /// <param name="result"></param>
        public void CheckOutFileVersion(Dictionary<string, object> result)
        {
            result["result"] = 1;
            string token = WebsiteUtility.CurrentUserToken;
            string fileId = (string)Context.Request.Form["fileId"];

            int intFileId = 0;

            if (!int.TryParse(fileId, out intFileId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            try
            {
                IEDoc2File file = null;

                int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, intFileId, out file);
                if (nResult == 0)
                {
                    nResult = WebsiteUtility.Instance.EDoc2FileManagement.CheckOutFileVersion(token, intFileId);
                }
                result["result"] = nResult;
            }
            catch (Exception ex)
            {
                result["errorString"] = ex;
            }
        }

        /// <summary>
        /// 撤销检出
        /// </summary>
        /// <param name="result"></param>
        public void UndoLockFile(Dictionary<string, object> result)
        {
            result["result"] = 1;
            string token = WebsiteUtility.CurrentUserToken;
            string fileId = (string)Context.Request.Form["fileId"];

            int intFileId = 0;

            if (!int.TryParse(fileId, out intFileId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            try
            {
                IEDoc2File file = null;

                int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, intFileId, out file);
                if (nResult == 0)
                {
                    nResult = WebsiteUtility.Instance.EDoc2FileManagement.UndoCheckedOutFileVersion(token, intFileId);
                }

                result["result"] = nResult;
            }
            catch (Exception ex)
            {
                result["errorString"] = ex;
            }
        }

        /// <summary>
        /// 获取文件权限
        /// </summary>
        /// <param name="result"></param>
        public void GetFilePerm(Dictionary<string, object> result)
        {
            result["result"] = 1;
            string token = WebsiteUtility.CurrentUserToken;
            string fileId = (string)Context.Request.Form["fileId"];

            int intFileId = 0;

            if (!int.TryParse(fileId, out intFileId))
            {
                result["errorString"] = "fileId format error";
                return;
            }
            int perm = 0;
            IEDoc2File file = null;

            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, intFileId, out file);
            if (file != null)
            {
                nResult = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, intFileId, out perm, "");
                result["perm"] = perm;
                result["result"] = nResult;
            }
        }

        /// <summary>
        /// 创建编辑副本
        /// </summary>
        /// <param name="result"></param>
        public void StartUpdateFileVersionByTempFile(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fileVerId = int.Parse(PageHelper.GetRequestValue("fileVerId"));
            long length = long.Parse(PageHelper.GetRequestValue("length"));
            string strategy = PageHelper.GetRequestValue("strategy");
            string fileRemark = PageHelper.GetRequestValue("fileRemark");

            try
            {
                int nResult = 0;
                int fileId = 0;
                RuleStorageResult ruleStorageResult = null;
                FileVerValueInfo fileVerCreated = null;
                string resultStrategy = "";
                nResult = TempFileUtils.StartUpdateFileVersionByTempFile(token,
                    fileVerId, length, strategy, fileRemark, out fileId,
                    out ruleStorageResult, out fileVerCreated, out resultStrategy);
                result.Add("result", nResult);
                result["ruleStorageResult"] = ruleStorageResult;
                result["fileId"] = fileId;
                result["fileVerCreated"] = fileVerCreated;
                result["resultStrategy"] = resultStrategy;
            }
            catch (Exception ex)
            {
                result.Add("result", 1);
                result["errorString"] = ex;
            }
        }

        /// <summary>
        /// 结束编辑副本
        /// </summary>
        /// <param name="result"></param>
        public void EndUpdateFileByTempFile(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fileVerId = int.Parse(PageHelper.GetRequestValue("fileVerId"));
            int fileVerCreateId = int.Parse(PageHelper.GetRequestValue("fileVerCreateId"));
            int fileId = int.Parse(PageHelper.GetRequestValue("fileId"));
            string fileRemark = PageHelper.GetRequestValue("fileRemark");
            long length = long.Parse(PageHelper.GetRequestValue("length"));
            string strategy = PageHelper.GetRequestValue("strategy");
            MelvoZa.Document.EDoc2EditType edoc2EditType = (MelvoZa.Document.EDoc2EditType)int.Parse(PageHelper.GetRequestValue("edoc2EditType"));

            try
            {
                int nResult = TempFileUtils.EndUpdateFileByTempFile(token,
                    fileVerId, fileVerCreateId, fileId, length, fileRemark, strategy, edoc2EditType);
                result.Add("result", nResult);
            }
            catch (Exception ex)
            {
                result.Add("result", 1);
                result["errorString"] = ex;
            }
        }

        /// <summary>
        /// 将本地服务端中的临时文件转入版本存储
        /// </summary>
        /// <param name="result"></param>
        public void SetFileStateEdit(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            if (intFileVerId != 0)
            {
                try
                {
                    int nResult = WebsiteUtility.Instance.EDoc2FileManagement.SetFileStateEdit(WebsiteUtility.CurrentUserToken, intFileVerId);
                    result.Add("result", nResult);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 将文件改成正常状态
        /// </summary>
        /// <param name="result"></param>
        public void SetFileStateNormal(Dictionary<string, object> result)
        {
            string fileId = (string)Context.Request.Form["fileId"];

            int intFileId = 0;

            if (!int.TryParse(fileId, out intFileId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            if (intFileId != 0)
            {
                try
                {
                    int nResult = WebsiteUtility.Instance.DocumentManagement.SetFileStateNormal(WebsiteUtility.CurrentUserToken, intFileId);
                    result.Add("result", nResult);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 根据传入值修改文件状态
        /// </summary>
        /// <param name="result"></param>
        public void SetFileState(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fileVerId = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileVerId"), 0);
            int fileState = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileState"), 0);

            if (fileVerId > 0)
            {
                try
                {
                    int nResult = WebsiteUtility.Instance.EDoc2FileManagement.SetFileState(token, fileVerId, fileState);
                    result.Add("result", nResult);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        public void SetFileStateByFileId(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fileId = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileId"), 0);
            int fileState = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileState"), 0);

            if (fileId > 0)
            {
                try
                {
                    int nResult = WebsiteUtility.Instance.EDoc2FileManagement.SetFileStateByFileId(token, fileId, fileState);
                    result.Add("result", nResult);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 根据当前操作语境检测当前本地服务端是否存在临时文件
        /// </summary>
        /// <param name="result"></param>
        public void IsExitsTempFileByVerId(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            EDoc2EditType edoc2EditType = EDoc2EditType.OpenLocal;

            if (Context.Request.Form.ContainsKey("EDoc2EditType"))
            {
                Enum.TryParse((string)Context.Request.Form["EDoc2EditType"], out edoc2EditType);
            }

            if (intFileVerId != 0)
            {
                try
                {
                    bool isExits = TempFileUtils.IsExitsTempFileByVerId(WebsiteUtility.CurrentUserToken, edoc2EditType, intFileVerId);
                    result.Add("isExits", isExits);
                    result.Add("result", 0);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 根据当前操作语境检测当前本地服务端是否完成临时文件路径
        /// </summary>
        /// <param name="result"></param>
        public void GetTempFilePathByVerId(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            EDoc2EditType edoc2EditType = EDoc2EditType.OpenLocal;

            if (Context.Request.Form.ContainsKey("EDoc2EditType"))
            {
                Enum.TryParse((string)Context.Request.Form["EDoc2EditType"], out edoc2EditType);
            }

            if (intFileVerId != 0)
            {
                try
                {
                    int nResult = TempFileUtils.GetTempFilePathByVerId(WebsiteUtility.CurrentUserToken, edoc2EditType, intFileVerId, out string filePath, out bool isDiffTempFile);
                    if (nResult == 0)
                    {
                        result.Add("result", nResult);
                        result.Add("tempfilePath", filePath);
                        result.Add("isDiffTempFile", isDiffTempFile);
                    }
                    else
                    {
                        result.Add("result", nResult);
                    }
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 根据当前操作语境获取当前此操作下的副本
        /// </summary>
        /// <param name="result"></param>
        public void DeteleTempFileByVerId(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            EDoc2EditType edoc2EditType = EDoc2EditType.OpenLocal;

            if (Context.Request.Form.ContainsKey("EDoc2EditType"))
            {
                Enum.TryParse((string)Context.Request.Form["EDoc2EditType"], out edoc2EditType);
            }

            if (intFileVerId != 0)
            {
                try
                {
                    int nResult = TempFileUtils.DeteleTempFileByVerId(WebsiteUtility.CurrentUserToken, edoc2EditType, intFileVerId);
                    result.Add("result", nResult);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 回滚文件版本
        /// </summary>
        /// <param name="result"></param>
        public void DeleteFileVer(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileVerId format error";
                return;
            }

            string fileType = (string)Context.Request.Form["fileType"];

            int intFileType = (int)FileType.FILE_TYPE_FILE;

            if (!int.TryParse(fileType, out intFileType))
            {
                result["errorString"] = "fileType format error";
                return;
            }

            if (intFileVerId == 0)
            {
                result.Add("result", 701);
                return;
            }

            try
            {
                string token = WebsiteUtility.CurrentUserToken;
                //判断是否是文件创建者
                var userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
                if (userId < 1)
                {
                    result["result"] = (int)ErrorCode.Error_AttributeValueNotVaild;
                    return;
                }

                WebsiteUtility.Instance.DocumentManagement.GetFileVerById(intFileVerId, intFileType, out IEDoc2FileVer fileVer);
                if (fileVer == null)
                {
                    result["result"] = (int)ErrorCode.Error_Success;
                    return;
                }
                var fileId = fileVer.File_Id;
                //检查管理版本权限
                var perm = WebsiteUtility.Instance.DocumentManagement.CalculateFileVerPerm(token, fileId, out var renewPerm);
                var manageFileversion = (renewPerm & (int)PermFlag.ManageFileVersion) == (int)PermFlag.ManageFileVersion;
                if (!manageFileversion)
                {
                    //普通用户才需要检测文件创建者
                    if (fileVer.File_CreateOperator == userId)
                    {
                        //计算文件权限
                        perm = WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out var renewPerm1, "");
                        manageFileversion = (renewPerm1 & (int)PermFlag.Delete) == (int)PermFlag.Delete;
                        if (!manageFileversion)
                        {
                            result["result"] = (int)ErrorCode.Error_PermDenied;
                            return;
                        }
                    }
                    else
                    {
                        result["result"] = (int)ErrorCode.Error_PermDenied;
                        return;
                    }
                }
                int nResult = WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileVersion(token, intFileVerId, fileId);
                result["result"] = nResult;
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["errorString"] = ex;
            }
        }

        /// <summary>
        /// 根据当前操作语境获取临时文件名列表
        /// </summary>
        /// <param name="result"></param>
        public void GetAllTempFileNameByVerId(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            EDoc2EditType edoc2EditType = EDoc2EditType.OpenLocal;

            if (Context.Request.Form.ContainsKey("EDoc2EditType"))
            {
                Enum.TryParse((string)Context.Request.Form["EDoc2EditType"], out edoc2EditType);
            }

            if (intFileVerId != 0)
            {
                try
                {
                    int nResult = TempFileUtils.GetAllTempFileNameByVerId(WebsiteUtility.CurrentUserToken, edoc2EditType, intFileVerId, out List<string> fileNameList);
                    result.Add("result", nResult);
                    if (nResult == 0)
                    {
                        result.Add("fileNameList", fileNameList);
                    }
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 根据当前操作语境将副本转入文件版本
        /// </summary>
        /// <param name="result"></param>
        public void UpdateFileVersionByTempFile_OWA(Dictionary<string, object> result)
        {
            string fileVerId = (string)Context.Request.Form["fileVerId"];
            string strategy = (string)Context.Request.Form["strategy"];
            string fileRemark = (string)Context.Request.Form["fileRemark"];

            int intFileVerId = 0;

            if (!int.TryParse(fileVerId, out intFileVerId))
            {
                result["errorString"] = "fileId format error";
                return;
            }

            if (string.IsNullOrEmpty(strategy))
            {
                result["errorString"] = "strategy is not Empty";
                return;
            }

            if (intFileVerId != 0)
            {
                try
                {
                    int nResult = TempFileUtils.UpdateFileVersionByTempFile(WebsiteUtility.CurrentUserToken,
                        intFileVerId, strategy, fileRemark, "");
                    result.Add("result", nResult);
                }
                catch (Exception ex)
                {
                    result.Add("result", 1);
                    result["errorString"] = ex;
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }

        /// <summary>
        /// 从回收站恢复文件
        /// </summary>
        public void RestoreFileState_Online(Dictionary<string, object> result)
        {
            string p_strSecureTicket = PageHelper.GetRequestValue("token");
            int fileId, fileVerId;
            string p_fileId = (string)Context.Request.Form["fileId"];
            string p_fileVerId = (string)Context.Request.Form["fileVerId"];
            string p_remark = (string)Context.Request.Form["remark"];
            if (string.IsNullOrWhiteSpace(p_strSecureTicket))
            {
                p_strSecureTicket = WebsiteUtility.CurrentUserToken;
            }
            fileId = 0;
            fileVerId = 0;
            if (!int.TryParse(p_fileId, out fileId) || !int.TryParse(p_fileVerId, out fileVerId))
            {
                result["errorString"] = "fileId or fileVerId format error";
                return;
            }
            if (fileId != 0 && fileVerId != 0)
            {
                int int_result = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out IEDoc2File edoc2FileInfo);
                if (int_result != 0 || edoc2FileInfo == null)
                {
                    result["result"] = 1;
                    return;
                }
                if (edoc2FileInfo.FileState == (int)FileState.FILE_STATE_NORM)
                {
                    result["result"] = int_result;
                    return;
                }
                if (edoc2FileInfo.FileState != (int)FileState.FILE_STATE_RECYCLE)
                {
                    result["result"] = 1;
                    return;
                }

                #region 强制恢复时，保存文件内容。（P2_2_KJ_2019_ZONGHE_10）
                try
                {
                    var spa = WebsiteUtility.Instance.ConversionManagement.GetConfigItem("OWAConverter", out var converterItem);
                    if (converterItem != null
                    && (converterItem.Enabled || converterItem.H5Enabled || converterItem.APPEnabled)
                    && (converterItem.OnlineEditing || converterItem.CollaborativeEditing)
                    && ("," + converterItem.SupportExts + ",").Contains("," + edoc2FileInfo.FileExtName + ",", StringComparison.OrdinalIgnoreCase))
                    {
                        int_result = TempFileUtils.UpdateFileVersionByTempFile(
                            p_strSecureTicket,
                            fileVerId,
                            strategy: "",
                            fileRemark: p_remark,
                            string.Empty);
                        result["result"] = int_result;
                    }
                }
                catch
                {
                }
                #endregion
                int_result = WebsiteUtility.Instance.EDoc2FileManagement.SetFileState(p_strSecureTicket, fileVerId, (int)FileState.FILE_STATE_NORM);
                #region 强制恢复时，保存文件内容。（P2_2_KJ_2019_ZONGHE_10）
                try
                {
                    WebsiteUtility.Instance.ConversionManagement.GetConfigItem("WebOfficeConverter", out var converterItem);
                    //若转换器配置为此文件类型转换，发送强制保存消息。
                    if (converterItem != null
                    && (converterItem.Enabled || converterItem.H5Enabled || converterItem.APPEnabled)
                    && (converterItem.OnlineEditing || converterItem.CollaborativeEditing)
                    && ("," + converterItem.SupportExts + ",").Contains("," + edoc2FileInfo.FileExtName + ",", StringComparison.OrdinalIgnoreCase)
                            && !SendForceSaveMsg(p_strSecureTicket,converterItem.Id, edoc2FileInfo))
                    {
                        //若WebOffice发送强制保存消息发送失败，则更改文件版本的FileCreateType属性
                        var editingFileVer0 = RegionApi.GetFileVerById(edoc2FileInfo.FileLastVerId);
                        if (editingFileVer0!=null && editingFileVer0.File_CreateType==(int)EDoc2ApiConst.FileCreateType.OnlineDraft)
                        {
                            WebsiteUtility.Instance.DocumentManagement.UpdateFileVerFileCreateType(p_strSecureTicket, edoc2FileInfo.FileLastVerId, (int)MelvoZa.Api.Document.FileCreateType.OnlineDraft1);

                        }    
                    }
                }
                catch
                {
                }
                #endregion

                result["result"] = int_result;
            }
            else
            {
                result.Add("result", 701);
            }
        }
        private bool SendForceSaveMsg(string token, int configId, IEDoc2File currentFileInfo)
        {
            bool sucess = false;
            try
            {
                WebsiteUtility.Instance.ConversionManagement.GetOnlineEditingFileVer(currentFileInfo.FileModifyOperator, currentFileInfo, out var editingFileVer);
                if (editingFileVer == null)
                {
                    return false;
                }
                int regionId = 0; //当前文件版本存储的区域ID                
                int nResult = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(editingFileVer.File_VerId, out var fileStorageInfos);
                if (fileStorageInfos != null && fileStorageInfos.Count > 0)
                {
                    regionId = fileStorageInfos[0].RegionId;
                }
                if (nResult == 4127)
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFileVerById(editingFileVer.File_VerId, out IEDoc2FileVer updownData1);

                    var fileAgentOperateData_FA = WebsiteUtility.Instance.FDFSManagement.GetFileAgentOperateData_FA(
                        new FileAgentOperateParameter()
                        {
                            FileVerId = editingFileVer.File_VerId, //或内部文件版本id
                            FileSize = updownData1.File_Size,  //文件大小
                            RegionId = RegionConfig.CurrentRegion.RegionId, // 必填。当前站点id (checkout时的当前站点id，否则报错)
                            IsWrite = false,  //读写操作标志 true:是写操作  false:是读操作
                            StoragePlatform = StoragePlatform.WINDOWS, //存储平台类型
                            FileStorageType = FileStorageType.WorkFile                            //文件存储类型
                        });
                    regionId = fileAgentOperateData_FA.FileStorageInfo.RegionId;
                }
                if (regionId == 0)
                {
                    return false;
                }

                string coAuthoringUrl = WebsiteUtility.Instance.ConversionManagement.GetCalcOnlineEditingUrl(currentFileInfo.FileId, configId, regionId);
                if (string.IsNullOrEmpty(coAuthoringUrl))
                {
                    return false;
                }
                string requestUrl = string.Concat(coAuthoringUrl.TrimEnd('/'), "/coauthoring/CommandService.ashx");
                var cmdRequest = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    c = "forcesave",
                    key = $"{currentFileInfo.FileId}_{editingFileVer.File_VerId}",// fileID+fileVerId 
                    userdata = "restore_update", //"restore_update"恢复时保存
                });

                var cmdResult = "";
                HttpWebResponseUtility.CreatePostHttpResponseForJson(requestUrl, cmdRequest, 5000, string.Empty, Encoding.UTF8, ref cmdResult);
                if (string.IsNullOrEmpty(cmdResult))
                {
                    return false;
                }
                var dicResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(cmdResult);
                if (dicResult == null || dicResult.Count < 1
                    || !dicResult.ContainsKey("error")
                    || Convert.ToInt32(dicResult["error"]) != 0)
                {
                    return false;
                }

                if (Convert.ToInt32(dicResult["error"]) == 0)
                {
                    LogManager.Error("RestoreFileState_Online()->SendForceSaveMsg()",
                        $"强制恢复时，保存文件内容。\ncurrentFileInfo.FileId:{currentFileInfo.FileId}," +
                        $"editingFileVer.File_VerId:{editingFileVer.File_VerId},currentFileInfo.FileLastVerId:{currentFileInfo.FileLastVerId}"
                        );
                    sucess = true;
                }
            }
            catch (Exception ex)
            {
                sucess = false;
                LogManager.Error("RestoreFileState_Online()->SendForceSaveMsg()", $"{ex.Message}\n{ex.StackTrace}");
            }
            return sucess;
        }
        /// <summary>
        /// 在线程序入口创建文件版本
        /// </summary>
        /// <param name="result"></param>
        public void CreateFileVersion_Online(Dictionary<string, object> result)
        {
            string p_strSecureTicket = PageHelper.GetRequestValue("token");
            int p_operatorId = PageHelper.GetStringValue(PageHelper.GetFormValue("operatorId"), 0);
            int p_regionId = PageHelper.GetStringValue(PageHelper.GetRequestValue("regionId"), 0);
            int p_fileId = PageHelper.GetStringValue(PageHelper.GetFormValue("fileId"), 0);
            long p_length = PageHelper.GetStringValue(PageHelper.GetFormValue("fileLength"), 0L);
            string p_fileName = PageHelper.GetRequestValue("fileName");
            string p_fileExtName = PageHelper.GetRequestValue("fileExtName");
            bool p_isForceOverlay = PageHelper.GetStringValue(PageHelper.GetFormValue("isForceOverlay"), false);

            int nResult = 1;
            int nFileVerId = 0;
            string str_strategy = "";
            try
            {
                //获取file对象，用来校验是否需要强制覆盖
                WebsiteUtility.Instance.DocumentManagement.GetFileById(p_fileId, out IEDoc2File currentFileInfo);
                IEDoc2FileVer pVer;
                // 强制覆盖
                if (p_isForceOverlay)
                {
                    str_strategy = "overlayLatestVersion";
                }
                else
                {
                    //获取文件夹版本策略
                    nResult = WebsiteUtility.Instance.EDoc2FolderManagement.GetVersionStrategy(currentFileInfo.FilePath, out IVersionStrategy strategy);
                    switch (strategy.VersionType)
                    {
                        case 0:
                            str_strategy = "overlayLatestVersion";
                            break;
                        case 1:
                            str_strategy = "majorUpgrade";
                            break;
                        case 2:
                            str_strategy = "minorUpgrade";
                            break;
                        default:
                            break;
                    }
                }

                nResult = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileVersionPassPerm(p_regionId, p_operatorId, currentFileInfo, p_length,
                    p_fileName, p_fileExtName, out pVer, str_strategy, 0);

                // 文件相同时也创建成功
                if ((nResult == 0 || nResult == (int)ErrorCode.Error_FileAlreadyExists) && pVer != null)
                {
                    nFileVerId = pVer.File_VerId;
                }
                else
                {
                    LogManager.Info($"内部错误，nResult：{nResult}");
                    nFileVerId = 0;
                }

            }
            catch (Exception ex)
            {
                LogManager.Error("", $"{ex.Message}\n{ex.StackTrace}");
                nResult = 1;
            }

            result["result"] = nResult;
            result["fileVerId"] = nFileVerId;
            result["strategy"] = str_strategy;
        }

        /// <summary>
        /// online
        /// </summary>
        /// <param name="result"></param>
        public void CompleteFileVer_Online(Dictionary<string, object> result)
        {
            string p_strSecureTicket = PageHelper.GetRequestValue("token");
            int p_fileId = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileId"), 0);
            int p_fileVerId = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileVerId"), 0);
            long p_length = PageHelper.GetStringValue(PageHelper.GetRequestValue("fileLength"), 0L);
            string p_strategy = PageHelper.GetRequestValue("strategy");
            string p_fileRemark = PageHelper.GetRequestValue("fileRemark");
            string p_optMsg = PageHelper.GetRequestValue("optMsg");

            int nResult = 1;
            try
            {
                EdocFileVerUpdateStrategy strategyid;
                switch (p_strategy)
                {
                    case "publishMajorVersion":
                        strategyid = EdocFileVerUpdateStrategy.PublishMajorVersion;
                        break;
                    // 发布成新版本被弃用，改用覆盖最新版本处理
                    case "overlayLatestVersion":
                        strategyid = EdocFileVerUpdateStrategy.OverlayLatestFileVersion;
                        break;
                    case "minorUpgrade":
                        strategyid = EdocFileVerUpdateStrategy.UpdateMinorFileVersion;
                        break;
                    case "majorUpgrade":
                        strategyid = EdocFileVerUpdateStrategy.UpdateMajorFileVersion;
                        break;
                    default:
                        strategyid = EdocFileVerUpdateStrategy.None;
                        break;
                }
                nResult = WebsiteUtility.Instance.DocumentManagement.CompleteFileverForStrategyUpdate(p_strSecureTicket, p_fileId, p_fileVerId, p_length, strategyid, p_optMsg, null, p_fileRemark);

            }
            catch (Exception ex)
            {
                LogManager.Error("", $"{ex.Message}\n{ex.StackTrace}");
                nResult = 1;
            }

            result["result"] = nResult;
        }

        /// <summary>
        /// 创建副版本
        /// </summary>
        /// <param name="result"></param>
        public void CreateFileSubVersion(Dictionary<string, object> result)
        {
            string strSecureTicket = WebsiteUtility.CurrentUserToken;
            int p_fileId = PageHelper.GetFormValue("fileId", 0);
            int p_length = PageHelper.GetFormValue("length", 0);
            string p_fileName = PageHelper.GetRequestValue("fileName");
            int p_regionId = PageHelper.GetFormValue("regionId", 0);

            int nResult = 1;
            try
            {
                var file_extname = Path.GetExtension(p_fileName).ToLower();
                nResult = WebsiteUtility.Instance.DocumentManagement.CreateFileSubVersion(p_regionId, strSecureTicket, p_fileId, p_length, p_fileName, file_extname, 0, out FileVerValueInfo fileVerInfo);
                if (nResult == (int)ErrorCode.Error_Success)
                {
                    result.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(fileVerInfo));
                }
            }
            catch (Exception ex)
            {
                nResult = 1;
            }
            result.Add("result", nResult);
        }

        /// <summary>
        /// 创建文件版本
        /// </summary>
        /// <param name="result"></param>
        public void CreateFileVersion(Dictionary<string, object> result)
        {
            string strSecureTicket = WebsiteUtility.CurrentUserToken;
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            int length = Convert.ToInt32((string)Context.Request.Form["length"]);
            string fileName = (string)Context.Request.Form["fileName"];
            string fileExtName = (string)Context.Request.Form["fileExtName"];

            string p_strategy = PageHelper.GetFormValue("strategy", "");
            int p_regionId = PageHelper.GetFormValue("regionId", 0);
            FileVerValueInfo fileVerCreated;
            var nResult = WebsiteUtility.Instance.DocumentManagement.CreateFileVersion(p_regionId, strSecureTicket, fileId, length, fileName, fileExtName,
                0, out fileVerCreated, strategy: p_strategy);
            if (nResult == (int)ErrorCode.Error_Success)
            {
                result.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(fileVerCreated));
            }
            result.Add("result", nResult);
        }

        /// <summary>
        /// 计算文件权限
        /// </summary>
        /// <param name="result"></param>
        public void CalculatePermission(Dictionary<string, object> result)
        {
            string strSecureTicket = PageHelper.GetRequestValue("token");
            int p_fileId = Convert.ToInt32(PageHelper.GetRequestValue("fileId"));

            WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(strSecureTicket, p_fileId, out int current_perm, "");
            result.Add("currentPerm", current_perm);
        }

        /// <summary>
        /// 获取fileverId
        /// </summary>
        /// <param name="result"></param>
        public void GetFileVerGuid(Dictionary<string, object> result)
        {
            string p_convKey = PageHelper.GetRequestValue("convKey");
            var status = WebsiteUtility.Instance.EDoc2Managers.EDoc2FileVerManager.GetFileVerGuid(p_convKey, out var fileVerInfo);
            result.Add("result", status);
            if (status == 0)
                result.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(fileVerInfo));
        }

        /// <summary>
        /// 获取文件所有版本
        /// </summary>
        /// <param name="result"></param>
        public void GetAllFileVersion(Dictionary<string, object> result)
        {
            string strSecureTicket = PageHelper.GetRequestValue("token");
            int p_fileId = Convert.ToInt32(PageHelper.GetRequestValue("fileId"));
            WebsiteUtility.Instance.EDoc2FileManagement.GetAllFileVersion(strSecureTicket, p_fileId, out List<IEDoc2FileVer> fileVerList);
            List<Dictionary<string, object>> fileVerList_str = new List<Dictionary<string, object>>();
            foreach (IEDoc2FileVer ver in fileVerList)
            {
                Dictionary<string, object> fileDic = new Dictionary<string, object>();
                fileDic["Dir_Id"] = ver.Dir_Id;
                fileDic["FilePhyStorageName"] = ver.FilePhyStorageName;
                fileDic["File_CreateOperator"] = ver.File_CreateOperator;
                fileDic["File_CreateTime"] = ver.File_CreateTime;
                fileDic["File_CreateType"] = ver.File_CreateType;
                fileDic["File_Id"] = ver.File_Id;
                fileDic["File_Remark"] = ver.File_Remark;
                fileDic["File_Size"] = ver.File_Size;
                fileDic["File_SubVerNum"] = ver.File_SubVerNum;
                fileDic["File_UpdateType"] = ver.File_UpdateType;
                fileDic["File_VerCode"] = ver.File_VerCode;
                fileDic["File_VerExtName"] = ver.File_VerExtName;
                fileDic["File_VerId"] = ver.File_VerId;
                fileDic["File_VerName"] = ver.File_VerName;
                fileDic["File_VerNum"] = ver.File_VerNum;
                fileDic["IsNewStorage"] = ver.IsNewStorage;
                fileVerList_str.Add(fileDic);
            }
            result.Add("data", fileVerList_str);
        }

        /// <summary>
        /// 获取文件的内容提取信息
        /// </summary>
        /// <param name="result"></param>
        public void GetFileExtractContents(Dictionary<string, object> result)
        {
            List<int> fileIds = new List<int>();
            int regionId = Convert.ToInt32(PageHelper.GetRequestValue("regionId"));
            int limit = Convert.ToInt32(PageHelper.GetRequestValue("limit"));
            int extractType = Convert.ToInt32(PageHelper.GetRequestValue("extractType"));
            int timeOut = Convert.ToInt32(PageHelper.GetRequestValue("timeOut"));

            WebsiteUtility.Instance.EDoc2FileManagement.GetFileExtractContents(regionId, limit, extractType, timeOut, out List<MelvoZa.Api.Document.EDoc2ContentExtractInfo> fileVerList);
            result.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(fileVerList));
            result.Add("result", 0);
        }

        /// <summary>
        /// 获取文件的内容提取信息
        /// </summary>
        /// <param name="result"></param>
        public void GetFileExtractContent(Dictionary<string, object> result)
        {
            List<int> fileIds = new List<int>();
            int regionId = Convert.ToInt32(PageHelper.GetRequestValue("regionId"));
            int limit = Convert.ToInt32(PageHelper.GetRequestValue("limit"));
            int extractType = Convert.ToInt32(PageHelper.GetRequestValue("extractType"));
            int timeOut = Convert.ToInt32(PageHelper.GetRequestValue("timeOut"));

            WebsiteUtility.Instance.EDoc2FileManagement.GetFileExtractContents(regionId, limit, extractType, timeOut, out List<MelvoZa.Api.Document.EDoc2ContentExtractInfo> fileVerList);
            result.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(fileVerList));
            result.Add("result", 0);
        }

        /// <summary>
        /// 获取文件的内容提取信息
        /// </summary>
        /// <param name="result"></param>
        public void GetFileExtractContentByFileVerId(Dictionary<string, object> result)
        {
            List<int> fileIds = new List<int>();
            int file_verid = Convert.ToInt32(PageHelper.GetRequestValue("file_verid"));
            WebsiteUtility.Instance.EDoc2FileManagement.GetFileExtractContent(file_verid, out MelvoZa.Api.Document.EDoc2ContentExtractInfo fileVerInfo);

            result.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(fileVerInfo));
            result.Add("result", 0);
        }

        /// <summary>
        /// 更新内容提取任务的状态
        /// </summary>
        /// <param name="result"></param>
        public void UpdateContentExtractTask(Dictionary<string, object> result)
        {
            int nResult = 1;
            string contentJson = PageHelper.GetRequestValue("contentJson");
            if (!string.IsNullOrWhiteSpace(contentJson))
            {
                List<MelvoZa.Api.Document.EDoc2ContentExtractInfo> list
                    = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MelvoZa.Api.Document.EDoc2ContentExtractInfo>>(contentJson);
                if (list != null && list.Any())
                {
                    nResult = WebsiteUtility.Instance.EDoc2FileManagement.UpdateContentExtractTask(list);
                }
            }
            result.Add("result", nResult);
        }

        /// <summary>
        /// 根据Id删除文件内容提取结果
        /// </summary>
        /// <param name="result"></param>
        public void DeleteFileExtractContents(Dictionary<string, object> result)
        {
            int nResult = 1;
            string ids = PageHelper.GetRequestValue("ids");
            if (!string.IsNullOrWhiteSpace(ids))
            {
                List<int> idList
                    = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(ids);
                if (idList != null && idList.Any())
                {
                    nResult = WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileExtractContents(idList);
                }
            }
            result.Add("result", nResult);
        }

        /// <summary>
        /// 重置内容提取状态为等待提取
        /// </summary>
        /// <param name="result"></param>
        public void ResetFileExtractContents(Dictionary<string, object> result)
        {
            int nResult = WebsiteUtility.Instance.EDoc2FileManagement.ResetFileExtractContents(out int count);
            result.Add("count", count);
            result.Add("result", nResult);
        }

        /// <summary>
        /// 重置超时的内容提取任务
        /// </summary>
        /// <param name="result"></param>
        public void ResetFileExtractContentsByTimeOut(Dictionary<string, object> result)
        {
            int nResult = WebsiteUtility.Instance.EDoc2FileManagement.ResetFileExtractContentsByTimeOut(out int count);
            result.Add("count", count);
            result.Add("result", nResult);
        }
        #region 关联关系中使用

        /// <summary>
        /// 根据文件对象的Id获取文件对象
        /// </summary>
        /// <param name="result"></param>
        public void GetFileByFileId(Dictionary<string, object> result)
        {
            string fileId = (string)Context.Request.Form["fileId"];

            if (!string.IsNullOrEmpty(fileId))
            {
                IEDoc2File file = null;
                int nResult = WebsiteUtility.Instance.DocumentManagement.GetFileById(
                    WebsiteUtility.CurrentUserToken, int.Parse(fileId), out file);
                if (nResult == 0)
                {
                    var fileDic = new Dictionary<string, object>();
                    fileDic.Add("FileName", file.FileName);
                    fileDic.Add("FileState", file.FileState);
                    fileDic.Add("CurrentVersion", file.FileCurVerNumStr);
                    fileDic.Add("FileTotalSize", file.FileTotalSize);
                    fileDic.Add("FileModifyTime", file.FileModifyTime);
                    fileDic.Add("FileCurVerNumStr", file.FileCurVerNumStr);
                    fileDic.Add("FileCurRemark", file.FileCurRemark);
                    fileDic.Add("FileCreateTime", file.FileCreateTime);
                    fileDic.Add("FileCurVerId", file.FileCurVerId);
                    fileDic.Add("FileExtName", file.FileExtName);
                    fileDic.Add("FileCurSize", file.FileCurSize);
                    fileDic.Add("FileLastVerNumStr", file.FileLastVerNumStr);
                    int fileModifyOperator = file.FileModifyOperator;
                    fileDic.Add("FileModifyOperator", fileModifyOperator);
                    fileDic.Add("ParentFolderId", file.ParentFolderId);
                    fileDic.Add("FileLastVerId", file.FileLastVerId);
                    fileDic.Add("FileLastSize", file.FileLastSize);
                    string fileModifyOperatorName = file.FileModifyOperatorName;
                    fileDic.Add("FileModifyOperatorName", fileModifyOperatorName);
                    IEDoc2Folder folder;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out folder);
                    if (folder != null)
                    {
                        string relativePath;
                        WebsiteUtility.Instance.EDoc2FolderManagement.GetRelativePath(folder.FolderPath, out relativePath);
                        fileDic.Add("RelativePath", relativePath + "\\" + file.FileName);
                    }
                    result.Add("file", fileDic);
                    result.Add("result", 0);
                }
                else
                {
                    result.Add("result", nResult);
                }
            }
            else
            {
                result.Add("result", 1);
            }
        }

        /// <summary>
        /// 根据文件夹Id获取文件夹对象
        /// </summary>
        /// <param name="result"></param>
        protected void GetFolderById(Dictionary<string, object> result)
        {
            string folderId = (string)Context.Request.Form["folderId"];
            int nFolderID = 0;
            if (!string.IsNullOrEmpty(folderId))
            {
                int.TryParse(folderId, out nFolderID);
            }
            IEDoc2Folder folder = null;
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(nFolderID, out folder);
            result["result"] = nResult;
            if (folder != null && folder.FolderId > 0)
            {
                result["folder"] = folder;
            }
        }

        #endregion

        #region 文件控件通用方法
        /// <summary>
        /// 获取文档列表
        /// </summary>
        /// <param name="result"></param>
        public void SelectFileList(Dictionary<string, object> result)
        {
            int topNum = int.Parse(PageHelper.GetRequestValue("topNum"));
            int regionId = int.Parse(PageHelper.GetRequestValue("regionId"));
            int fileState = int.Parse(PageHelper.GetRequestValue("filestate"));
            int encryptState = int.Parse(PageHelper.GetRequestValue("encryptstate"));
            int nResult;
            List<Encryption.EDoc2Encryption> data;
            nResult = WebsiteUtility.Instance.EncryptionManagement.GetEncryptByFileStateAndEncryptState(
                                                                                       topNum,
                                                                                       fileState,
                                                                                       encryptState,
                                                                                       regionId,
                                                                                       out data);
            result["result"] = nResult;
            result["data"] = data;
        }

        /// <summary>
        /// 获取文档版本
        /// </summary>
        /// <param name="result"></param>
        public void EncryptionGetFileVerById(Dictionary<string, object> result)
        {
            int fileVerId = int.Parse(PageHelper.GetRequestValue("fileVerId"));
            if (fileVerId > 0)
            {
                int nResult;
                IEDoc2File fileInfo;
                nResult = WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(fileVerId, out fileInfo);
                if (nResult == 0)
                {
                    result["result"] = nResult;
                    result["data"] = fileInfo;
                }
                else
                {
                    result.Add("result", nResult);
                }
            }
            else
            {
                result.Add("result", 701);
            }
        }
        #endregion

        /// <summary>
        /// 创建文件冲突记录
        /// </summary>
        /// <param name="result"></param>
        public void CreateConflictData(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int userId = int.Parse(PageHelper.GetRequestValue("userId"));
                int originalFileId = int.Parse(PageHelper.GetRequestValue("originalFileId"));
                int originalFileVerId = int.Parse(PageHelper.GetRequestValue("originalFileVerId"));
                string clientIP = PageHelper.GetRequestValue("clientIP");
                int clientType = int.Parse(PageHelper.GetRequestValue("clientType"));
                string macAddress = PageHelper.GetRequestValue("macAddress");
                int conflictFileId = int.Parse(PageHelper.GetRequestValue("conflictFileId"));
                int conflictType = int.Parse(PageHelper.GetRequestValue("conflictType"));
                DateTime timeNow = DateTime.Now;
                var fileConflictInfo = new IEDoc2FileConflict()
                {
                    UserId = userId,
                    OriginalFileId = originalFileId,
                    OriginalFileVerId = originalFileVerId,
                    ClientIP = clientIP,
                    ClientType = (EDoc2ApiConst.ConflictClientType)clientType,
                    MacAddress = macAddress,
                    ConflictFileId = conflictFileId,
                    ConflictType = (EDoc2ApiConst.ConflictType)conflictType,
                    ConflictCreateTime = timeNow
                };
                nResult = WebsiteUtility.Instance.EDoc2FileConflictManagement.CreateFileConflict(fileConflictInfo, out int newConflictId);
                if (nResult == 0)
                {
                    result["conflictId"] = newConflictId;
                }

            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("CreateConflictData()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 文件冲突分页查询
        /// </summary>
        /// <param name="result"></param>
        public void GetConflictPageListByUserId(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int userId = int.Parse(PageHelper.GetRequestValue("userId"));
                int pageIndex = int.Parse(PageHelper.GetRequestValue("pageIndex"));
                int pageSize = int.Parse(PageHelper.GetRequestValue("pageSize"));
                var dataList = WebsiteUtility.Instance.EDoc2FileConflictManagement.GetConflictPageListByUserId(userId, pageIndex, pageSize, out int totalCount);
                nResult = 0;
                result["dataList"] = dataList;
                result["totalCount"] = totalCount;
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("GetConflictPageListByUserId()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 获取某个用户名下的所有冲突记录
        /// </summary>
        /// <param name="result"></param>
        public void GetConflictListByUserId(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int userId = int.Parse(PageHelper.GetRequestValue("userId"));
                var signedInUserId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(p_token);
                if (signedInUserId < 1)
                {
                    result["result"] = (int)ErrorCode.Error_PermDenied;
                    return;
                }
                var dataList = WebsiteUtility.Instance.EDoc2FileConflictManagement.GetConflictListByUserId(userId);

                // 替换原名途径中的顶层文件夹名称
                if (dataList != null)
                {
                    dataList.ForEach(delegate (Dictionary<string, object> item)
                    {
                        string key = "OriginalFileNamePath";
                        if (item.ContainsKey(key))
                        {
                            item[key] = CommonHelper.ReplacetopFolderName(item[key] as string ?? "");
                        }
                    });
                }

                nResult = 0;
                result["dataList"] = dataList;
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("GetConflictListByUserId()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 根据用户名和原始文件ID,获取该用户名下并且原始文件ID的所有冲突记录数目
        /// </summary>
        /// <param name="result"></param>
        public void GetConflictCountByUserIdFileId(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int userId = int.Parse(PageHelper.GetRequestValue("userId"));
                int originalFileId = int.Parse(PageHelper.GetRequestValue("originalFileId"));
                nResult = WebsiteUtility.Instance.EDoc2FileConflictManagement.GetConflictCountByUserIdFileId(userId, originalFileId, out int dataCount);
                if (nResult == 0)
                {
                    result["dataCount"] = dataCount;
                }
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("GetConflictCountByUserIdFileId()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 根据用户名和原始文件ID,获取该用户名下并且指定原始文件ID的所有冲突记录
        /// </summary>
        /// <param name="result"></param>
        public void GetConflictListByUserIdFileId(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int userId = int.Parse(PageHelper.GetRequestValue("userId"));
                int originalFileId = int.Parse(PageHelper.GetRequestValue("originalFileId"));
                var dataList = WebsiteUtility.Instance.EDoc2FileConflictManagement.GetConflictListByUserIdFileId(userId, originalFileId);
                // 替换原名途径中的顶层文件夹名称
                if (dataList != null)
                {
                    dataList.ForEach(delegate (Dictionary<string, object> item)
                    {
                        string key = "OriginalFileNamePath";
                        if (item.ContainsKey(key))
                        {
                            item[key] = CommonHelper.ReplacetopFolderName(item[key] as string ?? "");
                        }
                    });
                }

                nResult = 0;
                result["dataList"] = dataList;
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("GetConflictListByUserIdFileId()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 升级原始文件并且解除冲突;成功升级后，删除ConflictID对应的冲突文件，清除相关冲突记录
        /// </summary>
        /// <param name="result"></param>
        public void UpgradeFileByConflictFile(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int conflictId = int.Parse(PageHelper.GetRequestValue("conflictId"));
                nResult = WebsiteUtility.Instance.EDoc2FileConflictManagement.UpgradeFileByConflictFile(p_token, conflictId, out MelvoZa.Document.IEDoc2File pOriginalFile);
                if (nResult == 0)
                {
                    result["originalFileInfo"] = pOriginalFile;
                }
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("UpgradeFileByConflictFile()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 生成冲突副本，同时解除冲突;将冲突跳过；若不跳过，冲突文件存储到指定文件夹
        /// </summary>
        /// <param name="result"></param>
        public void GenerateCopyByConflictFile(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int conflictId = int.Parse(PageHelper.GetRequestValue("conflictId"));
                int targetFolderId = int.Parse(PageHelper.GetRequestValue("targetFolderId"));
                nResult = WebsiteUtility.Instance.EDoc2FileConflictManagement.GenerateCopyByConflictFile(p_token, conflictId, targetFolderId);
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("GenerateCopyByConflictFile()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }

        /// <summary>
        /// 放弃保存冲突文件
        /// </summary>
        /// <param name="result"></param>
        public void DiscardSaveConflictFile(Dictionary<string, object> result)
        {
            int nResult = 1;
            try
            {
                string p_token = PageHelper.GetRequestValue("token");
                int conflictId = int.Parse(PageHelper.GetRequestValue("conflictId"));
                nResult = WebsiteUtility.Instance.EDoc2FileConflictManagement.DeleteConflictFileToRecycleBin(p_token, conflictId);
            }
            catch (Exception ex)
            {
                nResult = 1;
                LogManager.Error("DiscardSaveConflictFile()", $"{ex.Message}\n{ex.StackTrace}");
            }
            result["result"] = nResult;
        }


        public void UpdateFileVerFileCreateType(Dictionary<string, object> result)
        {
            string p_strSecureTicket = PageHelper.GetRequestValue("token");
            string fileVerId = PageHelper.GetRequestValue("fileVerId");
            string fileCreateType = PageHelper.GetRequestValue("fileCreateType");

            if (!string.IsNullOrEmpty(fileVerId))
            {
                int nResult = WebsiteUtility.Instance.DocumentManagement.UpdateFileVerFileCreateType(p_strSecureTicket, int.Parse(fileVerId), int.Parse(fileCreateType));
                result.Add("result", nResult);
            }
            else
            {
                result.Add("result", 701);
            }
        }
    }

}
