using MelvoZa;
using MelvoZa.Document;
using MelvoZa.MailTemplate;
using MelvoZa.Website;
using MelvoZa.Website.WebControls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using MelvoZa.Api.Conversion;
using MelvoZa.Region;
namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 系统管理类
    /// </summary>
    public partial class SystemManager : RichClientControl
    {

        /// <summary>
        /// 删除文件类型
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteFileTypes(Dictionary<string, object> result)
        {
            // 扩展名列表，以逗号隔开
            try
            {
                string extNames = (string)Context.Request.Form["extNames"];
                if (null == extNames || extNames.Length == 0)
                {
                    result["result"] = 2;
                    return;
                }
                int iResultCode = 0;
                string[] extNamesArray = extNames.Split(',');
                for (int i = 0; i < extNamesArray.Length; i++)
                {
                    iResultCode += WebsiteUtility.Instance.DocumentManagement.DeleteFileType(this.GetTokenByCondition(), extNamesArray[i]);
                }
                result["result"] = iResultCode;
                if (iResultCode == 0)
                {
                    result["fileTypes"] = this.GetFileTypes();
                }
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }

        /// <summary>
        /// 增加、修改文件类型
        /// </summary>
        /// <param name="result"></param>
        protected void SaveFileType(Dictionary<string, object> result)
        {
            // 扩展名
            try
            {
                string extensionName = (string)Context.Request.Form["extensionName"];
                string remark = (string)Context.Request.Form["remark"] == null ? "" : (string)Context.Request.Form["remark"];
                bool isCustomIconType = string.IsNullOrEmpty((string)Context.Request.Form["isCustomIconType"]) ? true : bool.Parse((string)Context.Request.Form["isCustomIconType"]);
                string iconTypeName = (string)Context.Request.Form["iconTypeName"];
                string contentType = (string)Context.Request.Form["contentType"] == null ? "" : (string)Context.Request.Form["contentType"];
                bool canExtEdit = string.IsNullOrEmpty((string)Context.Request.Form["canExtEdit"]) ? true : bool.Parse((string)Context.Request.Form["canExtEdit"]);
                bool canLocalPreview = string.IsNullOrEmpty((string)Context.Request.Form["canLocalPreview"]) ? true : bool.Parse((string)Context.Request.Form["canLocalPreview"]);
                int iResultCode = 0;
                iResultCode = WebsiteUtility.Instance.DocumentManagement.SetFileType(this.GetTokenByCondition(), extensionName, iconTypeName, isCustomIconType, remark, contentType, canExtEdit, canLocalPreview);
                result["result"] = iResultCode;
                if (iResultCode == 0)
                {
                    result["fileTypes"] = this.GetFileTypes();
                }
            }
            catch (Exception)
            {
                result["result"] = -1;
            }
        }
        /// <summary>
        /// 获取图标类型Controller接口方法 -- 全部类型
        /// </summary>
        /// <param name="result"></param>
        protected void GetIconTypesAll(Dictionary<string, object> result)
        {
            List<IIconType> iconTypes = new List<IIconType>();
            WebsiteUtility.Instance.DocumentManagement.GetIconTypes(string.Empty, out iconTypes);
            int totalcount = iconTypes.Count;
            result["IconTypesList"] = iconTypes;
            result["totalcount"] = totalcount;
        }

        /// <summary>
        /// 重新加载许可
        /// </summary>
        public static void ReloadLicense()
        {
            _licenseInfo = null;
        }


        /// <summary>
        /// 获取系统用户创建者或最后修改人为某用户的文档
        /// </summary>
        /// <param name="result"></param>
        private void GetCreateOrModifyFileByUserId(Dictionary<string, object> result)
        {
            string strPageNum = (string)Context.Request.Form["pageNum"];
            int pageNum = 1;
            if (!string.IsNullOrEmpty(strPageNum))
            {
                pageNum = Convert.ToInt32(strPageNum);
            }
            string strPageSize = (string)Context.Request.Form["pageSize"];
            int pageSize = 20;
            if (!string.IsNullOrEmpty(strPageSize))
            {
                pageSize = Convert.ToInt32(strPageSize);
            }
            string strUserId = (string)Context.Request.Form["userId"];
            int userId = 0;
            if (!string.IsNullOrEmpty(strUserId))
            {
                userId = Convert.ToInt32(strUserId);
            }
            string strIsCreate = (string)Context.Request.Form["isCreate"];
            bool isCreate = true;
            if (!string.IsNullOrEmpty(strIsCreate))
            {
                isCreate = Convert.ToBoolean(strIsCreate);
            }
            string strStartTime = (string)Context.Request.Form["startTime"];
            DateTime startTime = DateTime.MinValue.Date;
            if (!string.IsNullOrEmpty(strStartTime))
            {
                startTime = Convert.ToDateTime(strStartTime);
            }
            string strEndTime = (string)Context.Request.Form["endTime"];
            DateTime endTime = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strEndTime))
            {
                endTime = Convert.ToDateTime(strEndTime);
            }
            int resultCode = 0;
            int pageCount = 0;
            List<IEDoc2File> files = null;
            resultCode = WebsiteUtility.Instance.SystemManagement.GetCreateOrModifyFileByUserId(this.GetTokenByCondition(), pageNum, pageSize, userId, isCreate, startTime, endTime, out pageCount, out files);
            if (resultCode == 0)
            {
                List<Dictionary<string, object>> fileInfos = new List<Dictionary<string, object>>();
                foreach (IEDoc2File file in files)
                {
                    Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                    fileInfo["fileId"] = file.FileId;
                    fileInfo["fileName"] = file.FileName;
                    fileInfo["fileCreaterId"] = file.FileCreateOperator;
                    fileInfo["fileCreater"] = file.FileCreateOperatorName;
                    fileInfo["fileCreateTime"] = file.FileCreateTime;
                    fileInfo["folderModifyOperatorId"] = file.FileModifyOperator;
                    fileInfo["fileModifyOperator"] = file.FileModifyOperatorName;
                    fileInfo["fileModifyTime"] = file.FileModifyTime;
                    fileInfo["fileSize"] = file.FileTotalSize;
                    fileInfos.Add(fileInfo);
                }
                result["files"] = fileInfos;
            }
            result["result"] = resultCode;
            result["pageCount"] = pageCount;
        }

        /// <summary>
        /// 获取系统用户创建者或最后修改人为某用户的文档文件夹
        /// </summary>
        /// <param name="result"></param>
        private void GetCreateOrModifyFolderByUserId(Dictionary<string, object> result)
        {
            string strPageNum = (string)Context.Request.Form["pageNum"];
            int pageNum = 1;
            if (!string.IsNullOrEmpty(strPageNum))
            {
                pageNum = Convert.ToInt32(strPageNum);
            }
            string strPageSize = (string)Context.Request.Form["pageSize"];
            int pageSize = 20;
            if (!string.IsNullOrEmpty(strPageSize))
            {
                pageSize = Convert.ToInt32(strPageSize);
            }
            string strUserId = (string)Context.Request.Form["userId"];
            int userId = 0;
            if (!string.IsNullOrEmpty(strUserId))
            {
                userId = Convert.ToInt32(strUserId);
            }
            string strIsCreate = (string)Context.Request.Form["isCreate"];
            bool isCreate = true;
            if (!string.IsNullOrEmpty(strIsCreate))
            {
                isCreate = Convert.ToBoolean(strIsCreate);
            }
            string strStartTime = (string)Context.Request.Form["startTime"];
            DateTime startTime = DateTime.MinValue.Date;
            if (!string.IsNullOrEmpty(strStartTime))
            {
                startTime = Convert.ToDateTime(strStartTime);
            }
            string strEndTime = (string)Context.Request.Form["endTime"];
            DateTime endTime = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strEndTime))
            {
                endTime = Convert.ToDateTime(strEndTime);
            }
            int resultCode = 0;
            int pageCount = 0;
            List<IEDoc2Folder> files = null;
            resultCode = WebsiteUtility.Instance.SystemManagement.GetCreateOrModifyFolderByUserId(this.GetTokenByCondition(), pageNum, pageSize, userId, isCreate, startTime, endTime, out pageCount, out files);
            if (resultCode == 0)
            {
                List<Dictionary<string, object>> fileInfos = new List<Dictionary<string, object>>();
                foreach (IEDoc2Folder file in files)
                {
                    Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                    fileInfo["folderId"] = file.FolderId;
                    fileInfo["folderName"] = file.FolderName;
                    fileInfo["folderCreaterId"] = file.FolderCreateOperator;
                    string folderCreateOperatorName = file.FolderCreateOperatorName;
                    fileInfo["folderCreater"] = folderCreateOperatorName;
                    fileInfo["folderCreateTime"] = file.FolderCreateTime;
                    fileInfo["folderModifyOperatorId"] = file.FolderModifyOperator;
                    string folderModifyOperatorName = file.FolderModifyOperatorName;
                    fileInfo["folderModifyOperator"] = folderModifyOperatorName;
                    fileInfo["folderModifyTime"] = file.FolderModifyTime;
                    fileInfo["folderSize"] = file.FolderSize;
                    fileInfos.Add(fileInfo);
                }
                result["folders"] = fileInfos;
            }
            result["result"] = resultCode;
            result["pageCount"] = pageCount;
        }

        /// <summary>
        /// 批量分配文件创建者或最后修改人
        /// </summary>
        /// <param name="result"></param>
        private void AssignFileCreatorOrModifyOperator(Dictionary<string, object> result)
        {
            string strFileIds = (string)Context.Request.Form["fileIds"];
            int[] fileIds;
            if (!string.IsNullOrEmpty(strFileIds))
            {
                string[] strFileIdsData = strFileIds.Split(',');
                fileIds = new int[strFileIdsData.Length];
                for (int i = 0; i < strFileIdsData.Length; i++)
                {
                    if (!string.IsNullOrEmpty(strFileIdsData[i]))
                    {
                        fileIds[i] = Convert.ToInt32(strFileIdsData[i]);
                    }
                }
            }
            else 
            { 
                fileIds = new int[0]; 
            }
            string strNewUserId = (string)Context.Request.Form["newUserId"];
            int newUserId = 0;
            if (!string.IsNullOrEmpty(strNewUserId))
            {
                newUserId = Convert.ToInt32(strNewUserId);
            }
            string strOldUserId = (string)Context.Request.Form["oldUserId"];
            int oldUserId = 0;
            if (!string.IsNullOrEmpty(strOldUserId))
            {
                oldUserId = Convert.ToInt32(strOldUserId);
            }
            string strIsCreate = (string)Context.Request.Form["isCreate"];
            bool isCreate = true;
            if (!string.IsNullOrEmpty(strIsCreate))
            {
                isCreate = Convert.ToBoolean(strIsCreate);
            }
            string strStartTime = (string)Context.Request.Form["startTime"];
            DateTime startTime = DateTime.MinValue.Date;
            if (!string.IsNullOrEmpty(strStartTime))
            {
                startTime = Convert.ToDateTime(strStartTime);
            }
            string strEndTime = (string)Context.Request.Form["endTime"];
            DateTime endTime = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strEndTime))
            {
                endTime = Convert.ToDateTime(strEndTime);
            }
            string sIsFullAssign = (string)Context.Request.Form["isFullAssign"];
            bool isFullAssign = false;
            if (!string.IsNullOrEmpty(sIsFullAssign))
            {
                isFullAssign = Convert.ToBoolean(sIsFullAssign);
            }
            string sIsAssignAllQueryData = (string)Context.Request.Form["isAssignAllQueryData"];
            bool isAssignAllQueryData = false;
            if (!string.IsNullOrEmpty(sIsAssignAllQueryData))
            {
                isAssignAllQueryData = Convert.ToBoolean(sIsAssignAllQueryData);
            }
            int resultCode = 0;
            resultCode = WebsiteUtility.Instance.SystemManagement.AssignFileCreatorOrModifyOperator(this.GetTokenByCondition(), fileIds, newUserId, oldUserId, isCreate, startTime, endTime, isFullAssign, isAssignAllQueryData);
            result["result"] = resultCode;
        }

        /// <summary>
        /// 批量分配文件夹创建者或最后修改人
        /// </summary>
        /// <param name="result"></param>
        private void AssignFolderCreatorOrModifyOperator(Dictionary<string, object> result)
        {
            string strFileIds = (string)Context.Request.Form["folderIds"];
            int[] fileIds;
            if (!string.IsNullOrEmpty(strFileIds))
            {
                string[] strFileIdsData = strFileIds.Split(',');
                fileIds = new int[strFileIdsData.Length];
                for (int i = 0; i < strFileIdsData.Length; i++)
                {
                    if (!string.IsNullOrEmpty(strFileIdsData[i]))
                    {
                        fileIds[i] = Convert.ToInt32(strFileIdsData[i]);
                    }
                }
            }
            else
            {
                fileIds = new int[0];
            }
            string strNewUserId = (string)Context.Request.Form["newUserId"];
            int newUserId = 0;
            if (!string.IsNullOrEmpty(strNewUserId))
            {
                newUserId = Convert.ToInt32(strNewUserId);
            }
            string strOldUserId = (string)Context.Request.Form["oldUserId"];
            int oldUserId = 0;
            if (!string.IsNullOrEmpty(strOldUserId))
            {
                oldUserId = Convert.ToInt32(strOldUserId);
            }
            string strIsCreate = (string)Context.Request.Form["isCreate"];
            bool isCreate = true;
            if (!string.IsNullOrEmpty(strIsCreate))
            {
                isCreate = Convert.ToBoolean(strIsCreate);
            }
            string strStartTime = (string)Context.Request.Form["startTime"];
            DateTime startTime = DateTime.MinValue.Date;
            if (!string.IsNullOrEmpty(strStartTime))
            {
                startTime = Convert.ToDateTime(strStartTime);
            }
            string strEndTime = (string)Context.Request.Form["endTime"];
            DateTime endTime = DateTime.MaxValue.Date;
            if (!string.IsNullOrEmpty(strEndTime))
            {
                endTime = Convert.ToDateTime(strEndTime);
            }
            string sIsFullAssign = (string)Context.Request.Form["isFullAssign"];
            bool isFullAssign = false;
            if (!string.IsNullOrEmpty(sIsFullAssign))
            {
                isFullAssign = Convert.ToBoolean(sIsFullAssign);
            }
            string sIsAssignAllQueryData = (string)Context.Request.Form["isAssignAllQueryData"];
            bool isAssignAllQueryData = false;
            if (!string.IsNullOrEmpty(sIsAssignAllQueryData))
            {
                isAssignAllQueryData = Convert.ToBoolean(sIsAssignAllQueryData);
            }
            int resultCode = 0;
            resultCode = WebsiteUtility.Instance.SystemManagement.AssignFolderCreatorOrModifyOperator(this.GetTokenByCondition(), fileIds, newUserId, oldUserId, isCreate, startTime, endTime, isFullAssign, isAssignAllQueryData);
            result["result"] = resultCode;
        }
        /// <summary>
        /// 获取管理员可管理的文档列表
        /// </summary>
        /// <param name="result"></param>
        private void GetFileListInUserPerm(Dictionary<string, object> result)
        {
            string strPageNum = (string)Context.Request.Form["pageNum"];
            int pageNum = 1;
            if (!string.IsNullOrEmpty(strPageNum))
            {
                pageNum = Convert.ToInt32(strPageNum);
            }
            string strPageSize = (string)Context.Request.Form["pageSize"];
            int pageSize = 20;
            if (!string.IsNullOrEmpty(strPageSize))
            {
                pageSize = Convert.ToInt32(strPageSize);
            }
            string strUserId = (string)Context.Request.Form["userId"];
            int userId = 0;
            if (!string.IsNullOrEmpty(strUserId))
            {
                userId = Convert.ToInt32(strUserId);
            }
            int resultCode = 0;
            int pageCount = 0;
            List<IEDoc2File> files = null;
            resultCode = WebsiteUtility.Instance.SystemManagement.GetFileListInUserPerm(this.GetTokenByCondition(), pageNum, pageSize, userId, out pageCount, out files);
            if (resultCode == 0)
            {
                List<Dictionary<string, object>> fileInfos = new List<Dictionary<string, object>>();
                foreach (IEDoc2File file in files)
                {
                    Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                    fileInfo["fileId"] = file.FileId;
                    fileInfo["fileName"] = file.FileName;
                    fileInfo["fileCreaterId"] = file.FileCreateOperator;
                    string fileCreateOperatorName = file.FileCreateOperatorName;
                    fileInfo["fileCreater"] = fileCreateOperatorName;
                    fileInfo["fileCreateTime"] = file.FileCreateTime;
                    fileInfo["folderModifyOperatorId"] = file.FileModifyOperator;
                    string fileModifyOperatorName = file.FileModifyOperatorName;
                    fileInfo["fileModifyOperator"] = fileModifyOperatorName;
                    fileInfo["fileModifyTime"] = file.FileModifyTime;
                    fileInfo["fileSize"] = file.FileTotalSize;
                    fileInfos.Add(fileInfo);
                }
                result["files"] = fileInfos;
            }
            result["result"] = resultCode;
            result["pageCount"] = pageCount;
        }
        /// <summary>
        /// 获取管理员可管理的文件夹列表
        /// </summary>
        /// <param name="result"></param>
        private void GetFolderListInUserPerm(Dictionary<string, object> result)
        {
            string strPageNum = (string)Context.Request.Form["pageNum"];
            int pageNum = 1;
            if (!string.IsNullOrEmpty(strPageNum))
            {
                pageNum = Convert.ToInt32(strPageNum);
            }
            string strPageSize = (string)Context.Request.Form["pageSize"];
            int pageSize = 20;
            if (!string.IsNullOrEmpty(strPageSize))
            {
                pageSize = Convert.ToInt32(strPageSize);
            }
            string strUserId = (string)Context.Request.Form["userId"];
            int userId = 0;
            if (!string.IsNullOrEmpty(strUserId))
            {
                userId = Convert.ToInt32(strUserId);
            }
            int resultCode = 0;
            int pageCount = 0;
            List<IEDoc2Folder> files = null;
            resultCode = WebsiteUtility.Instance.SystemManagement.GetFolderListInUserPerm(this.GetTokenByCondition(), pageNum, pageSize, userId, out pageCount, out files);
            if (resultCode == 0)
            {
                List<Dictionary<string, object>> fileInfos = new List<Dictionary<string, object>>();
                foreach (IEDoc2Folder file in files)
                {
                    Dictionary<string, object> fileInfo = new Dictionary<string, object>();
                    fileInfo["folderId"] = file.FolderId;
                    fileInfo["folderName"] = file.FolderName;
                    fileInfo["folderCreaterId"] = file.FolderCreateOperator;
                    string folderCreateOperatorName = file.FolderCreateOperatorName;
                    fileInfo["folderCreater"] = folderCreateOperatorName;
                    fileInfo["folderCreateTime"] = file.FolderCreateTime;
                    fileInfo["folderModifyOperatorId"] = file.FolderModifyOperator;
                    string folderModifyOperatorName = file.FolderModifyOperatorName;
                    fileInfo["folderModifyOperator"] = folderModifyOperatorName;
                    fileInfo["folderModifyTime"] = file.FolderModifyTime;
                    fileInfo["folderSize"] = file.FolderSize;
                    fileInfos.Add(fileInfo);
                }
                result["folders"] = fileInfos;
            }
            result["result"] = resultCode;
            result["pageCount"] = pageCount;
        }
        /// <summary>
        /// 获取文件夹模版信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetFolderTemplates(Dictionary<string, object> result)
        {
            string strFolderId = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(strFolderId))
            {
                int.TryParse(strFolderId, out folderId);
            }
            string category = (string)Context.Request.Form["category"];

            List<IEDoc2FolderMailTemplate> templates = new List<IEDoc2FolderMailTemplate>();
            if (WebsiteUtility.Instance.MailManagement.GetFolderTemplates(this.GetTokenByCondition(), folderId, category, out templates) == 0)
            {
                if (templates != null)
                {
                    List<Dictionary<string, object>> templateItems = new List<Dictionary<string, object>>();
                    foreach (IEDoc2FolderMailTemplate template in templates)
                    {
                        Dictionary<string, object> templateItem = new Dictionary<string, object>();
                        templateItem["folderId"] = template.FolderId;
                        templateItem["category"] = template.TemplateCategory;
                        templateItem["name"] = template.TemplateName;
                        templateItem["lang"] = template.LanguageCode;
                        templateItem["content"] = template.TemplateContent;
                        templateItem["inherit"] = template.Inherit;
				        templateItem["title"] = template.TemplateTitle;
                        templateItems.Add(templateItem);
                    }
                    result["templates"] = templateItems;
                }
            }
        }

        /// <summary>
        /// 创建文件夹模版
        /// </summary>
        /// <param name="result"></param>
        protected void CreateFolderTemplate(Dictionary<string, object> result)
        {
            string strFolderId = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(strFolderId))
            {
                int.TryParse(strFolderId, out folderId);
            }
            string category = (string)Context.Request.Form["category"];
            string name = (string)Context.Request.Form["name"];
            string lang = (string)Context.Request.Form["lang"];
            string content = (string)Context.Request.Form["content"];
            string title = (string)Context.Request.Form["title"];

            int resultCode = WebsiteUtility.Instance.MailManagement.CreateTemplate(this.GetTokenByCondition(), folderId, category, name, lang, content, title);
            result["result"] = resultCode;
        }

        /// <summary>
        /// 修改文件夹模版
        /// </summary>
        /// <param name="result"></param>
        protected void ChangeFolderTemplate(Dictionary<string, object> result)
        {
            string strFolderId = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(strFolderId))
            {
                int.TryParse(strFolderId, out folderId);
            }
            string category = (string)Context.Request.Form["category"];
            string name = (string)Context.Request.Form["name"];
            string lang = (string)Context.Request.Form["lang"];
            string content = (string)Context.Request.Form["content"];
            string title = (string)Context.Request.Form["title"];
            

            int resultCode = WebsiteUtility.Instance.MailManagement.ChangeTemplate(this.GetTokenByCondition(), folderId, category, name, lang, content, title);
            result["result"] = resultCode;
        }

        /// <summary>
        /// 删除文件夹模版
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteFolderTemplate(Dictionary<string, object> result)
        {
            string strFolderId = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(strFolderId))
            {
                int.TryParse(strFolderId, out folderId);
            }
            string category = (string)Context.Request.Form["category"];
            string name = (string)Context.Request.Form["name"];
            string lang = (string)Context.Request.Form["lang"];

            int resultCode = WebsiteUtility.Instance.MailManagement.DeleteTemplate(folderId, category, name, lang);
            result["result"] = resultCode;
        }

        //添加邮件全部标题
        protected List<ITemplateInfo> GetSysAllMailTitle()
        {
            List<ITemplateInfo> templateList = new List<ITemplateInfo>();
            List<ITemplateInfo> itemplateList = new List<ITemplateInfo>();

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "CommonTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "DocLifeCycTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "ShareMailTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "InnerMailTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "OuterMailTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "AttaMailTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "ExpirationTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "ProcessMailTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            if (WebsiteUtility.Instance.SystemManagement.GetTemplateListByCategory(this.GetTokenByCondition(), "CustomMailTitle", out itemplateList) == 0)
            {
                templateList.AddRange(itemplateList);
            }

            return templateList;
        }

        /// <summary>
        /// 获取系统管理信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetSystemManageInfo_2(int browserPlatform)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["appPath"] = "/";
            result["instName"] = WebsiteUtility.InstanceName;
            InstanceConfigInfo instanceConfig = WebsiteUtility.InstanceConfig;
            result["instanceConfigInfo"] = this.GetInstanceConfigDict(instanceConfig);
            result["enableFolderMetaData"] = instanceConfig != null ? instanceConfig.EnableFolderMetaData : false;
            
            Dictionary<string, IFileType> fileTypes;
            WebsiteUtility.Instance.DocumentManagement.GetFileTypes(this.GetTokenByCondition(), out fileTypes);
            result["fileTypes"] = fileTypes;
            result["previewExtensions"] = this.GetPreviewExtensions(browserPlatform);
            result["iconTypes"] = this.GetIconTypes();
            result["languages"] = this.GetLanguageList();
            result["sysTemplate"] = this.GetSysAllTemplate();
            result["mailTitle"] = this.GetSysAllMailTitle();
            result["grayFileCanNotPreview"] = WebsiteUtility.InstanceConfig.GrayFileCanNotPreview;
            result["licenseInfo"] = LicenseInfo;

            result["loginPageUrl"] = instanceConfig?.LoginPageUrl ?? PageHelper.GetConfigurationSettingsValue("MelvoZa.loginPageUrl", "/api/auth/login");
            result["webApiUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.WebApiUrl", "");
            result["orgWebSiteUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.OrgWebSiteUrl", "");
            result["edoc2ApiUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.Edoc2ApiUrl", "");
            string uploadUrl = string.Empty;
            if (RegionConfig.CurrentRegion.TSAP.EndsWith("/"))
            {
                uploadUrl = RegionConfig.CurrentRegion.TSAP + "document/upload";
            }
            else
            {
                uploadUrl = RegionConfig.CurrentRegion.TSAP + "/document/upload";
            }
            result["uploadUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.UploadUrl", uploadUrl);
            result["previewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PreviewUrl", "/preview.html");
            result["publishPreviewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PublishPreviewUrl", "/preview.html");
            result["conversionStrategy"] = null;
            result["fileVerCntCpr"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPage", "1")+"||" + PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPageSize", "200");
            //转化策略
            var fileConversionStrategy = WebsiteUtility.Instance.ConversionManagement.ConversionStrategyConfig();
            if (fileConversionStrategy != null)
            {
                result["conversionStrategy"] = fileConversionStrategy.StrategyRuleList;
            }
            return result;
        }

        public Dictionary<string, object> GetSystemInfoBasic(int browserPlatform)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["appPath"] = "/";
            result["instName"] = WebsiteUtility.InstanceName;
            InstanceConfigInfo instanceConfig = WebsiteUtility.InstanceConfig;
            result["instanceConfigInfo"] = this.GetInstanceConfigDict(instanceConfig);
            result["enableFolderMetaData"] = instanceConfig != null ? instanceConfig.EnableFolderMetaData : false;
            Dictionary<string, IFileType> fileTypes;
            WebsiteUtility.Instance.DocumentManagement.GetFileTypes(this.GetTokenByCondition(), out fileTypes);
            result["fileTypes"] = fileTypes;
            result["previewExtensions"] = this.GetPreviewExtensions(browserPlatform);
            result["iconTypes"] = this.GetIconTypes();
            result["languages"] = this.GetLanguageList();
            result["grayFileCanNotPreview"] = WebsiteUtility.InstanceConfig.GrayFileCanNotPreview;
            result["licenseInfo"] = LicenseInfo;

            result["loginPageUrl"] = instanceConfig?.LoginPageUrl ?? PageHelper.GetConfigurationSettingsValue("MelvoZa.loginPageUrl", "/api/auth/login");
            result["webApiUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.WebApiUrl", "");
            result["orgWebSiteUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.OrgWebSiteUrl", "");
            result["edoc2ApiUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.Edoc2ApiUrl", "");
            string uploadUrl = string.Empty;
            if (RegionConfig.CurrentRegion.TSAP.EndsWith("/"))
            {
                uploadUrl = RegionConfig.CurrentRegion.TSAP + "document/upload";
            }
            else
            {
                uploadUrl = RegionConfig.CurrentRegion.TSAP + "/document/upload";
            }
            result["uploadUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.UploadUrl", uploadUrl);
            result["previewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PreviewUrl", "/preview.html");
            result["publishPreviewUrl"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.PublishPreviewUrl", "/preview.html");
            result["conversionStrategy"] = null;
            result["fileVerCntCpr"] = PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPage", "1") + "||" + PageHelper.GetConfigurationSettingsValue("MelvoZa.fileVerCntCprPageSize", "200");
            //转化策略
            var fileConversionStrategy = WebsiteUtility.Instance.ConversionManagement.ConversionStrategyConfig();
            if (fileConversionStrategy != null)
            {
                result["conversionStrategy"] = fileConversionStrategy.StrategyRuleList;
            }
            return result;
        }
    }
}
