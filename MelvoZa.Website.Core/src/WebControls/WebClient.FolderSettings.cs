#region Using Directives

using MelvoZa.CustomEvent;
using MelvoZa.Document;
using MelvoZa.KnowledgeMap;
using MelvoZa.PermCtrl;
using MelvoZa.Search;
using MelvoZa.Security;
using MelvoZa.TaskPlan;
using MelvoZa.WorkFlow;
using System;
using System.Collections.Generic;
using System.Xml;
using MelvoZa.Org;
using MelvoZa.Dto.Org;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.PermCtrl.DocPerm;
#endregion

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 客户端支持类
    /// </summary>
    public partial class WebClient : RichClientControl
    {
        protected void GetFolderById(Dictionary<string, object> result)
        {
            string folderIdStr = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(folderIdStr))
                int.TryParse(folderIdStr, out folderId);
            IEDoc2Folder folder = null;

            int returnCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folder);
            result["result"] = returnCode;
            if (folder != null && folder.FolderId > 0)
            {
                result["folder"] = GetFolderDict(folder);
            }
        }
        protected void GetFileById(Dictionary<string, object> result)
        {
            try
            {
                string token = GetTokenByCondition();
                string fileIdStr = (string)Context.Request.Form["fileId"];
                int fileId = 0;
                if (!string.IsNullOrEmpty(fileIdStr))
                    int.TryParse(fileIdStr, out fileId);
                IEDoc2File file = null;
                int returnCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);
                if (file != null && (WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(token, fileId, out int permission) != 0 || (permission & (int)DocPermission.PERM_DOC_READ) == 0))
                {
                    returnCode = EDoc2WebCode.DS_AccessDenyed;
                    file = null;
                }
                result["result"] = returnCode;
                if (file != null && file.FileId > 0)
                {
                    result["file"] = GetFileDict(file, token);
                }
            }
            catch { 
            
            }
        }
        /// <summary>
        /// 获取文件
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileById2(Dictionary<string, object> result)
        {
            string token = GetTokenByCondition();
            string fileIdStr = (string)Context.Request.Form["fileId"];
            string fileVerIdStr = (string)Context.Request.Form["fileverid"];
            string shareCode = PageHelper.GetFormValue("shareCode", "");
            int fileId = 0;
            int fileVerId = 0;
            if (!string.IsNullOrEmpty(fileIdStr))
                int.TryParse(fileIdStr, out fileId);
            if (!string.IsNullOrEmpty(fileVerIdStr))
                int.TryParse(fileVerIdStr, out fileVerId);
            IEDoc2File file = null;
            bool isLastVer = true;

            //获取返回码
            int returnCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out file);

            if (returnCode == 601 || fileIdStr == null)//被删除，返回错误码
            {
                result["result"] = 601;
                return;
            }
            if (file == null)
            {
                result["result"] = returnCode;
                return;
            }

            //要赋予文件的权限
            int realProduct = 0;
            if (string.IsNullOrEmpty(shareCode))
            {
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token,file.FileId, out realProduct,"");//赋予权限
            }
            else
            {
                bool isFileManager;
                WebsiteUtility.Instance.ShareManagement.HashSharePermission(token, Convert.ToInt32(shareCode), (int)EDp_Share_Product.Admin_Product, fileId, out isFileManager);
                if (isFileManager)//文件管理员
                    realProduct = (int)EDp_Share_Product.Admin_Product;
                else
                {
                    bool isEdit;
                    WebsiteUtility.Instance.ShareManagement.HashSharePermission(token, Convert.ToInt32(shareCode), (int)EDp_Share_Product.Document_Product, fileId, out isEdit);
                    realProduct = isEdit ? (int)EDp_Share_Product.Document_Product : 0; ;
                }
            }


            IEDoc2FileVer fileVer;//带预览任务的文件版本号
            if (fileVerId == 0)
            {
                isLastVer = false;
                fileVerId = file.FileLastVerId;
                WebsiteUtility.Instance.ConversionManagement.GetCurPreviewFileVer(token, file, out fileVer);
            }
            else
            {
                WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, out fileVer);
            }
            result["result"] = returnCode;
            if (file != null && file.FileId > 0)
            {
                result["file"] = GetFileDict2(file, fileVer, isLastVer, token, realProduct);
            }
        }
        /// <summary>
        /// 删除顶级文件夹
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteTopLevelFolder(Dictionary<string, object> result)
        {
            string folderIdStr = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!int.TryParse(folderIdStr, out folderId))
            {
                result["result"] = -1;
                return;
            }
            int returnCode = WebsiteUtility.Instance.DocumentManagement.DeleteTopLevelFolder(GetTokenByCondition(), folderId);
            result["result"] = returnCode;
        }
        /// <summary>
        /// 获取所有顶级文件夹
        /// </summary>
        /// <param name="result"></param>
        protected void GetTopLevelFolderList(Dictionary<string, object> result)
        {
            List<IEDoc2Folder> list;

            int returnCode = WebsiteUtility.Instance.DocumentManagement.GetTopLevelFolderList(GetTokenByCondition(), out list);

            if (returnCode == 0)
            {
                List<Dictionary<string, object>> folderList = new List<Dictionary<string, object>>();

                foreach (IEDoc2Folder folder in list)
                {
                    folderList.Add(GetFolderDict(folder));
                }

                result["topLevelFolderList"] = folderList;
            }
            result["result"] = returnCode;
        }

        #region 文档处理策略

        /// <summary>
        /// 获取指定文件夹的文档处理策略信息
        /// </summary>
        /// <param name="result">返回值</param>
        protected void GetProcessFolderStrategy(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            IEDoc2Folder folder;

            if (WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folder) == 0)
            {
                result["folder"] = GetFolderDict(folder);
            }

            List<Dictionary<string, object>> retStrategies = GetProcessFolderStrategyListDict(folderId);
            result["processStrategy"] = retStrategies;
        }

        private List<Dictionary<string, object>> GetProcessFolderStrategyListDict(int folderId)
        {
            List<IMWProcessStrategy> procStrategies;
            WebsiteUtility.Instance.WorkFlowManagement.GetProcessFolderStrategy(GetTokenByCondition(), folderId, (int)EM_ProcessFileStrategy.FileInFolder, out procStrategies);

            List<Dictionary<string, object>> retStrategies = new List<Dictionary<string, object>>();
            foreach (IMWProcessStrategy strategy in procStrategies)
            {
                Dictionary<string, object> retStrategy = new Dictionary<string, object>();
                retStrategy["entryId"] = strategy.EntryId;
                retStrategy["entryType"] = strategy.EntryType;
                retStrategy["enabled"] = strategy.Enabled;
                retStrategy["procType"] = strategy.ProcType;
                retStrategy["procId"] = strategy.ProcId;
                retStrategies.Add(retStrategy);
            }

            return retStrategies;
        }
        /// <summary>
        /// 编辑文件夹自定义操作
        /// </summary>
        /// <param name="result"></param>
        private void GetProcessFolderCustomEvent(Dictionary<string, object> result)
        {
            int returnCode;

            int folderId = int.Parse((string)Context.Request.Form["folderId"]);
            List<CustomEventInfo> eventList;
            returnCode = WebsiteUtility.Instance.CustomEventManagement.GetCustomEventList(folderId, false, out eventList);
            result["result"] = returnCode;
        }
        #endregion

        /// <summary>
        /// 发送内部连接
        /// </summary>
        /// <param name="result"></param>
        protected void SendLink(Dictionary<string, object> result)
        {
            int type = Convert.ToInt32((string)Context.Request.Form["type"]);
            string id = (string)Context.Request.Form["id"];
            string userInfo = (string)Context.Request.Form["userInfo"];
            string message = (string)Context.Request.Form["message"];

            //自定义组过来 去掉custom
            userInfo = userInfo.Replace("custom,", "");
            string[] array = userInfo.Split(';');
            string strsend = string.Empty;
            foreach (string item in array)
            {
                if (item.Length > 0 && Array.IndexOf(strsend.Split(';'), item) < 0)
                {
                    if (string.IsNullOrEmpty(strsend))
                    {
                        strsend = strsend + item;
                    }
                    else
                    {
                        strsend = strsend + ";" + item;
                    }
                }
            }
            userInfo = strsend;
            WebsiteUtility.Instance.DocumentManagement.SendInnerLinkMessage(GetTokenByCondition(), Convert.ToInt32(id), type, userInfo, message);
            WebsiteUtility.Instance.MailManagement.SendInnerLinkMail(GetTokenByCondition(), Convert.ToInt32(id), type, userInfo, message);

            result["result"] = 0;
        }

        /// <summary>
        /// 保存文件夹期限设置
        /// </summary>
        /// <param name="result"></param>
        protected void SaveExpiration(Dictionary<string, object> result)
        {
            int returnCode = -1;
            string folderId = (string)Context.Request.Form["folderId"];
            string userInfo = (string)Context.Request.Form["userInfo"];
            string day = (string)Context.Request.Form["day"];

            userInfo = userInfo.Replace("custom,", "");
            DateTime startDate = DateTime.Now;
            string planNameKey = "folderExpiration_" + folderId;
            string planConfigXml = string.Format(@"<xml><day>{0}</day><userInfo>{1}</userInfo></xml>", day, userInfo);

            //根据任务名get计划
            IEDoc2Plan plan = null;
            WebsiteUtility.Instance.SystemManagement.GetPlanByName(GetTokenByCondition(), planNameKey, ref plan);
            if (plan != null)
            {
                returnCode = WebsiteUtility.Instance.SystemManagement.ChangePlan(GetTokenByCondition(), plan.PlanId, startDate, planNameKey, (int)EM_StartType.StartByParam
                                                                          , (int)EM_CloseType.CloseByDate, planConfigXml, DateTime.Now, DateTime.MaxValue.Date);
            }
            else
            {
                int planId;
                WebsiteUtility.Instance.SystemManagement.CreatePlan(GetTokenByCondition(), startDate, planNameKey, (int)EM_StartType.StartByParam
                                       , (int)EM_CloseType.CloseByDate, planConfigXml, DateTime.Now, DateTime.MaxValue.Date, out planId);
                if (planId > 0)
                {
                    returnCode = WebsiteUtility.Instance.SystemManagement.CreateTask(GetTokenByCondition(), planId, planNameKey, "", planNameKey);
                }
            }

            result["result"] = returnCode;
        }

        /// <summary>
        /// 获取文件夹期限设置
        /// </summary>
        /// <param name="result"></param>
        protected void GetExpiration(Dictionary<string, object> result)
        {
            int folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            string expirationMemberStr = string.Empty;
            string day = string.Empty;

            int returnCode = GetExpirationInfo(folderId, 0, out expirationMemberStr, out day);
            result["expirationMemberStr"] = expirationMemberStr;
            result["day"] = day;
            result["result"] = returnCode;
        }

        protected int GetExpirationInfo(int folderId, int typeExpiraton, out string expirationMemberStr, out string day)
        {
            int returnCode = -1;
            expirationMemberStr = string.Empty;
            day = string.Empty;

            string planNameKey = "folderExpiration_" + folderId;

            //根据任务名get计划
            IEDoc2Plan plan = null;
            returnCode = WebsiteUtility.Instance.SystemManagement.GetPlanByName(GetTokenByCondition(), planNameKey, ref plan);
            if (returnCode == 0 && plan != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(plan.PlanConfig.Replace("&", "ω"));
                XmlNode node = doc.FirstChild;
                string userInfo = node.SelectSingleNode("userInfo").InnerXml;
                if (!string.IsNullOrEmpty(userInfo))
                {
                    string[] userinfos = userInfo.Split(';');
                    foreach (string strUser in userinfos)
                    {
                        int typeId = Convert.ToInt32(strUser.Split(',')[0]);
                        int typeInfo = Convert.ToInt32(strUser.Split(',')[1]);
                        if (typeInfo == (int)EM_AccreditObjType.Object_Person)
                        {
                            BasicInfo p = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(typeId);
                            if (p != null)
                            {
                                if (typeExpiraton == 0)
                                {
                                    expirationMemberStr += p.Name + "," + typeInfo + "," + typeId + ";";
                                }
                                else
                                {
                                    expirationMemberStr += p.Name + ";";
                                }
                            }
                        }
                        else if (typeInfo == (int)EM_AccreditObjType.Object_Sysetem)
                        {
                            DepartmentInfo department;
                            returnCode = WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(typeId, out department);
                            if (returnCode == 0 && department != null)
                            {
                                if (typeExpiraton == 0)
                                {
                                    expirationMemberStr += department.Name + "," + typeInfo + "," + typeId + ";";
                                }
                                else
                                {
                                    expirationMemberStr += department.Name + ";";
                                }
                            }
                        }
                        else if (typeInfo == (int)EM_AccreditObjType.Object_Job)
                        {
                            PositionInfo position;
                            returnCode = WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(typeId, out position);
                            if (returnCode == 0 && position != null)
                            {
                                if (typeExpiraton == 0)
                                {
                                    expirationMemberStr += position.Name + "," + typeInfo + "," + typeId + ";";
                                }
                                else
                                {
                                    expirationMemberStr += position.Name + ";";
                                }
                            }
                        }
                        else if (typeInfo == (int)EM_AccreditObjType.Object_User_Define)
                        {
                            GroupInfo g;
                            returnCode = WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupById(GetTokenByCondition(), typeId, out g);
                            if (returnCode == 0 && g != null)
                            {
                                if (typeExpiraton == 0)
                                {
                                    expirationMemberStr += g.Name + "," + typeInfo + "," + typeId + ";";
                                }
                                else
                                {
                                    expirationMemberStr += g.Name + ";";
                                }
                            }
                        }
                    }
                }
                day = node.SelectSingleNode("day").InnerXml;
                expirationMemberStr = expirationMemberStr.Trim(';');
            }
            return returnCode;
        }

        /// <summary>
        /// 删除文件夹期限设置
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteExpiration(Dictionary<string, object> result)
        {
            string folderId = (string)Context.Request.Form["folderId"];
            string planNameKey = "folderExpiration_" + folderId;
            int returnCode = WebsiteUtility.Instance.SystemManagement.UndoPlan(GetTokenByCondition(), planNameKey);
            if (returnCode == 0)
            {
                returnCode = WebsiteUtility.Instance.SystemManagement.UndoTaskByTaskName(GetTokenByCondition(), planNameKey);
            }
            result["result"] = returnCode;
        }

        private void SetFolderArchiveStrategy(Dictionary<string, object> result)
        {
            string folderIdStr = (string)Context.Request.Form["folderId"];
            int folderId = 0;
            if (!string.IsNullOrEmpty(folderIdStr))
                int.TryParse(folderIdStr, out folderId);
            string destFolderIdStr = (string)Context.Request.Form["destFolderId"];
            int destFolderId = 0;
            if (!string.IsNullOrEmpty(destFolderIdStr))
                int.TryParse(destFolderIdStr, out destFolderId);
            int createParentFolderStrategy = 0;
            try
            {
                int.TryParse((string)Context.Request.Form["createParentFolderStrategy"], out createParentFolderStrategy);
            }
            catch { }
            string modeStr = (string)Context.Request.Form["mode"];
            int mode = 0;
            if (!string.IsNullOrEmpty(modeStr))
                int.TryParse(modeStr, out mode);
            string destStrategyStr = (string)Context.Request.Form["destStrategy"];
            int destStrategy = 0;
            if (!string.IsNullOrEmpty(destStrategyStr))
                int.TryParse(destStrategyStr, out destStrategy);
            bool allowModifyDestFolder = false;
            string allowModifyDestFolderStr = (string)Context.Request.Form["allowModifyDestFolder"];
            if (!string.IsNullOrEmpty(allowModifyDestFolderStr))
                bool.TryParse(allowModifyDestFolderStr, out allowModifyDestFolder);
            bool auditAllowModifyDfolder = false;
            string auditAllowModifyDfolderStr = (string)Context.Request.Form["auditAllowModifyDfolder"];
            if (!string.IsNullOrEmpty(auditAllowModifyDfolderStr))
                bool.TryParse(auditAllowModifyDfolderStr, out auditAllowModifyDfolder);
            string folderArchiveConditionXml = (string)Context.Request.Form["cdtXml"];
            if (folderArchiveConditionXml == null)
                folderArchiveConditionXml = string.Empty;

            int returnCode = 0;
            #region 判断文件夹产品组件是否授权关联转换和关联打印
            if (SystemManager.LicenseInfo.IsModuleEnable("Security"))
            {
                FolderSecurityStrategy sourSecStrategy;
                returnCode = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(GetTokenByCondition(), folderId, out sourSecStrategy);
                if (sourSecStrategy.Enabled)
                {
                    FolderSecurityStrategy desSecStrategy;
                    returnCode = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(GetTokenByCondition(), destFolderId, out desSecStrategy);
                    if (!desSecStrategy.Enabled)
                    {
                      
                        result["result"] = 2901;
                        return;//目标文件夹没有开启关联打印和关联转换
                    }
                }
            }
            #endregion

            IEDoc2Folder folder = null;
            returnCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folder);
            if (folder != null && folder.FolderId > 0)
            {
                returnCode = WebsiteUtility.Instance.EDoc2FolderManagement.SetFolderArchiveCondition(GetTokenByCondition(), folderId, folderArchiveConditionXml);
            }
            result["result"] = returnCode;
        }

        /// <summary>
        /// 新建快捷方式
        /// </summary>
        /// <param name="result"></param>
        protected void CreateShortcut(Dictionary<string, object> result)
        {
            string token = GetTokenByCondition();
            string parentIdStr = (string)Context.Request.Form["parentId"];
            int parentId = -1;
            if (!string.IsNullOrEmpty(parentIdStr))
                int.TryParse(parentIdStr, out parentId);
            string name = (string)Context.Request.Form["name"];
            string remark = "";
            string fileCode = "";
            string extension = ".link";
            name += extension;
            string contentType = "doc/link";
            int securityLevalId = 0;
            long size = 0;
            int operatorId = 0;

            string entryIdStr = (string)Context.Request.Form["entryId"];
            int entryId = 0;
            if (!string.IsNullOrEmpty(entryIdStr))
                int.TryParse(entryIdStr, out entryId);
            string entryTypeStr = (string)Context.Request.Form["entryType"];
            int entryType = 0;
            if (!string.IsNullOrEmpty(entryTypeStr))
                int.TryParse(entryTypeStr, out entryType);
            string config = (string)Context.Request.Form["config"];
            if (config == null)
                config = string.Empty;

            IEDoc2File file = null;

            operatorId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
            int ret = 0;
            int fileType = (int)EM_Document_FileType.Link;
            #region 多引用
            string others = (string)Context.Request.Form["other"];
            if (!string.IsNullOrEmpty(others))
            {
                string newExtension = "引用.link";
                foreach (string other in others.Split('?'))
                {
                    string fileIdstr = other.Split('|')[0];
                    if (!string.IsNullOrEmpty(fileIdstr))
                    {
                        string fileName = other.Split('|')[1];
                        string fileTypestr = other.Split('|')[2];
                        fileName = fileName + "_" + newExtension;//多引用文件格式

                        ret = CreateShortcutFile(operatorId, parentId, fileName, remark, fileCode, extension, contentType, securityLevalId, size, false, fileType, out file);
                        if (file != null && file.FileId > 0 && file.FileId > 0 && ret == 0)
                        {
                            WebsiteUtility.Instance.DocumentManagement.CreateShortcut(token, file.FileId, Convert.ToInt32(fileIdstr), Convert.ToInt32(fileTypestr), config);
                        }
                    }
                }

            }
            #endregion
            try
            {
                ret = CreateShortcutFile(operatorId, parentId, name, remark, fileCode, extension, contentType, securityLevalId, size, false, fileType, out file);
                if (file != null && ret == 0)
                {
                    ret = WebsiteUtility.Instance.DocumentManagement.CreateShortcut(token, file.FileId, entryId, entryType, config);
                }
            }
            catch(Exception e) {
               
            }
            result["result"] = ret;
        }

        private int CreateShortcutFile(int operatorId, int parentId, string name, string remark, string fileCode, string extension, string contentType, int securityLevalId, long size, bool isNeedWf, int fileType, out IEDoc2File file)
        {
            BasicInfo user = OrgServiceFactory.UserService.GetBasicInfo(operatorId);
            string operatorName = user != null ? user.Name : "";
            int currentVerNo = 1;
            long fileLastVerId = 0;
            int returnCode = WebsiteUtility.Instance.DocumentManagement.CreateFile(currentVerNo, operatorId, operatorName, parentId, name, remark
                , fileCode, extension, contentType, securityLevalId, size, isNeedWf, fileType, DateTime.Now, out file, out fileLastVerId);

            int index = 0;
            while (returnCode == 610)
            {
                index++;
                name = name.Substring(0, name.LastIndexOf("."));
                if (name.LastIndexOf("(") > 0)
                {
                    name = name.Substring(0, name.LastIndexOf("("));
                }
                name = string.Format("{0}({1}).link", name, index);
                returnCode = WebsiteUtility.Instance.DocumentManagement.CreateFile(currentVerNo, operatorId, operatorName, parentId, name, remark
                    , fileCode, extension, contentType, securityLevalId, size, isNeedWf, fileType, DateTime.Now, out file, out fileLastVerId);
            }
            return returnCode;
        }
        /// <summary>
        /// 获取监控信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetMapNodeById(Dictionary<string, object> result)
        {
            string entryIdStr = (string)Context.Request.Form["entryId"];
            int entryId = 0;
            if (!string.IsNullOrEmpty(entryIdStr))
                int.TryParse(entryIdStr, out entryId);//监控节点id

            IMapNodeEntity map;

            int returnCode = WebsiteUtility.Instance.SystemManagement.GetMapNodeById(GetTokenByCondition(), entryId, out map);
            if (returnCode != 0)
            {
                result["result"] = returnCode;
                return;
            }

            Dictionary<string, object> mapDict = new Dictionary<string, object>();
            mapDict["id"] = map.MnId;
            mapDict["name"] = map.MnName;
            mapDict["type"] = map.MnType;
            mapDict["data"] = map.MnData;
            mapDict["perm"] = map.MnmPermission;
            mapDict["userId"] = map.UserId;
            mapDict["parentId"] = map.MnParentId;

            result["map"] = mapDict;
        }

        /// <summary>
        /// 保存权限
        /// </summary>
        private void SetSecEntry(Dictionary<string, object> result)
        {
            SecEntry sec = new SecEntry();
            sec.CateId = PageHelper.GetFormValue("secCateId", 0);
            sec.EntryLevel = PageHelper.GetFormValue("secEntryLevel", 0);
            sec.EntryType = PageHelper.GetFormValue("secEntryType", 0);
            sec.EntryId = PageHelper.GetFormValue("secEntryId", 0);

            int returnCode = WebsiteUtility.Instance.PermissionManagement.SetSecEntry(GetTokenByCondition(), sec);
            result["result"] = returnCode;
        }

        #region 索引站点管理

        /// <summary>
        /// 获取索引站点树形结构
        /// </summary>
        /// <param name="result"></param>
        protected void GetIndexSiteList(Dictionary<string, object> result)
        {
            List<IEDoc2IndexSite> indexSites;
            int returnCode = WebsiteUtility.Instance.SearchManagement.GetIndexSiteList(GetTokenByCondition(), out indexSites);
            result["result"] = returnCode;
            result["indexSites"] = indexSites;
        }
        /// <summary>
        /// 选择索引站点
        /// </summary>
        /// <param name="result"></param>
        protected void GetIndexCoreList(Dictionary<string, object> result)
        {
            int siteId = PageHelper.GetFormValue("siteId", 0);
            List<IEDoc2IndexCore> indexCores;
            int returnCode = WebsiteUtility.Instance.SearchManagement.GetIndexCoreListBySiteId(GetTokenByCondition(), siteId, out indexCores);
            result["result"] = returnCode;
            result["indexCores"] = indexCores;
        }
        protected void ChangeIndexSite(Dictionary<string, object> result)
        {
            int siteId = PageHelper.GetFormValue("siteId", 0);
            bool siteIsmaster = PageHelper.GetFormValue("siteIsmaster", false);
            int siteState = PageHelper.GetFormValue("siteState", 0);
            string siteUrl = PageHelper.GetFormValue("siteUrl", "");
            int parentSiteId = PageHelper.GetFormValue("parentSiteId", 0);
            int returnCode = WebsiteUtility.Instance.SearchManagement.ChangeIndexSite(GetTokenByCondition(), siteId, siteIsmaster, siteState, siteUrl, parentSiteId);
            result["result"] = returnCode;
        }

        protected void ChangeIndexCore(Dictionary<string, object> result)
        {
            string formValue = PageHelper.GetFormValue("coreIds", "");
            string formValue1 = PageHelper.GetFormValue("coreMaxCounts", "");
            string[] coreIds = formValue.Split(',');
            string[] coreMaxCounts = formValue1.Split(',');
            int returnCode = 0;
            for (int i = 0; i < coreIds.Length; i++)
            {
                int coreId;
                string coreMaxCount = coreMaxCounts[i];
                if (int.TryParse(coreIds[i], out coreId) && long.TryParse(coreMaxCount, out long coreMaxCountId))
                {
                    returnCode = WebsiteUtility.Instance.SearchManagement.ChangeIndexCore(GetTokenByCondition(), coreId, coreMaxCountId);
                }
            }
            result["result"] = returnCode;
        }

        protected void DeleteIndexSite(Dictionary<string, object> result)
        {
            string[] siteIds = PageHelper.GetFormValue("siteIds", "").Split(',');
            int returnCode = 0;
            foreach (var siteId in siteIds)
            {
                int siteIdInt;
                if (int.TryParse(siteId, out siteIdInt))
                {
                    returnCode = WebsiteUtility.Instance.SearchManagement.DeleteIndexSite(GetTokenByCondition(), siteIdInt);
                }
            }
            result["result"] = returnCode;
        }

        protected void DeleteIndexCore(Dictionary<string, object> result)
        {
            string[] coreids = PageHelper.GetFormValue("coreIds", "").Split(',');
            int returnCode = 0;
            foreach (var coreId in coreids)
            {
                int coreIdInt;
                if (int.TryParse(coreId, out coreIdInt))
                {
                    returnCode = WebsiteUtility.Instance.SearchManagement.DeleteIndexCore(GetTokenByCondition(), coreIdInt);
                }
            }
            result["result"] = returnCode;
        }
        protected void SaveIndexSite(Dictionary<string, object> result)
        {
            int siteId;
            bool siteIsmaster = PageHelper.GetFormValue("siteIsmaster", false);
            int siteState = PageHelper.GetFormValue("siteState", 0);
            string siteUrl = PageHelper.GetFormValue("siteUrl", "");
            int parentSiteId = PageHelper.GetFormValue("parentSiteId", 0);
            int returnCode = WebsiteUtility.Instance.SearchManagement.SaveIndexSite(GetTokenByCondition(), siteState, siteIsmaster, siteUrl, parentSiteId, out siteId);
            result["result"] = returnCode;
            result["siteId"] = siteId;
        }

        protected void SaveIndexCore(Dictionary<string, object> result)
        {
            int coreId;
            long coreMaxCount = PageHelper.GetFormValue("coreMaxCount", 0);
            string coreName = PageHelper.GetFormValue("coreName", "");
            int coreState = PageHelper.GetFormValue("coreState", 0);
            int siteId = PageHelper.GetFormValue("siteId", 0);
            int returnCode = WebsiteUtility.Instance.SearchManagement.SaveIndexCore(GetTokenByCondition(), coreMaxCount, coreName, coreState, siteId, out coreId);
            result["result"] = returnCode;
            result["coreId"] = coreId;
        }

        #endregion


        /// <summary>
        /// 获取EDoc2IFile字典对象（文档目录视图）
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileVer"></param>
        /// <returns></returns>
        protected Dictionary<string, object> GetFileDict2(IEDoc2File file, Document.IEDoc2FileVer fileVer, bool isViewFileVer, string token, int nPermission)
        {
            if (file == null || file.FileId < 1)
            {
                return null;
            }
            Dictionary<string, object> fileInfo = new Dictionary<string, object>();

            fileInfo = new Dictionary<string, object>();
            if (file.FilePath == $"3\\")
            {
                WebsiteUtility.Instance.EDoc2FileManagement.getAttachByAttachId(file.FileId, out IEDoc2FileAttach attach);
                if (attach != null)
                {
                    fileInfo["AttachTypeZhcn"] = attach.AttachTypeZhcn;
                    fileInfo["AttachTypeZhtw"] = attach.AttachTypeZhtw;
                    fileInfo["AttachTypeEn"] = attach.AttachTypeEn;
                    fileInfo["AttachTypeJa"] = attach.AttachTypeJa;
                }
            }
            fileInfo["id"] = file.FileId;
            if (nPermission == 0)
            {
                fileInfo["sourcePermission"] = 0;
                fileInfo["name"] = "没有权限的文件.txt";
                nPermission = 1;
                return fileInfo;
            }
            fileInfo["name"] = file.FileName;
            fileInfo["size"] = fileVer?.File_Size;
            fileInfo["type"] = 2; //文件

            fileInfo["code"] = file.FileCurCode;
            fileInfo["modifyTime"] = isViewFileVer ? fileVer?.File_CreateTime : file.FileModifyTime;
            fileInfo["editorId"] = file.FileModifyOperator;

            if (!isViewFileVer)
            {
                fileInfo["editorName"] = file.FileModifyOperatorName;
            }
            else
            {
                BasicInfo org = OrgServiceFactory.UserService.GetBasicInfo(fileVer == null ? 0 : fileVer.File_CreateOperator);
                if (org != null)
                {
                    fileInfo["editorName"] = org.Name;
                }
                else
                {
                    fileInfo["editorName"] = "";
                }
            }
            fileInfo["createTime"] = file.FileCreateTime;
            int intcreatorId = file.FileCreateOperator;
            fileInfo["creatorId"] = intcreatorId;
            fileInfo["creatorName"] = file.FileCreateOperatorName;
            fileInfo["currentOperator"] = file.FileCurrentOperatorName;
            fileInfo["currentOperatorId"] = file.FileCurrentOperatorId;
            fileInfo["curVerId"] = file.FileCurVerId;
            fileInfo["lastVerId"] = file.FileLastVerId;
            fileInfo["curVerNumStr"] = file.FileCurVerNumStr;
            fileInfo["lastVerNumStr"] = fileVer?.File_VerNum + "." + fileVer?.File_SubVerNum;
            fileInfo["state"] = file.FileState;
            fileInfo["remark"] = !isViewFileVer ? file.FileRemark : fileVer?.File_Remark;
            fileInfo["parentFolderId"] = file.ParentFolderId;
            fileInfo["path"] = file.FilePath;
            string pathName;
            WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out pathName);
            fileInfo["namePath"] = pathName;

            fileInfo["incId"] = file.IncId;
            fileInfo["checkOutTime"] = file.FileArchiveTime;
            fileInfo["permission"] =nPermission;
            fileInfo["fileType"] = file.FileType;
            fileInfo["isDeleted"] = file.IsDeleted;
            fileInfo["securityLevelId"] = file.SecurityLevelId;
            if (file.SecurityLevelId > 0)
            {
                WebsiteUtility.Instance.DocumentManagement.GetSecLevelById("", file.SecurityLevelId, out SecLevel secLevel);
                fileInfo["securityLevelName"] = secLevel.SecLevelName;
                fileInfo["secLevelDegree"] = secLevel.SecLevelDegree;
            }
            else
            {
                fileInfo["securityLevelName"] = "";
                fileInfo["secLevelDegree"] = -1;
            }

            if (file.FileEffectiveTime != null) fileInfo["effectiveTime"] = (DateTime)file.FileEffectiveTime;
            else fileInfo["effectiveTime"] = DateTime.MinValue.Date;
            if (file.FileExpirationTime != null) fileInfo["expirationTime"] = (DateTime)file.FileExpirationTime;
            else fileInfo["expirationTime"] = DateTime.MinValue.Date;
            fileInfo["isfavorite"] = WebsiteUtility.Instance.SystemManagement.ExistFavor(GetTokenByCondition(), file.FileId.ToString());
            fileInfo["FileCipherText"] = file.FileCipherText;
            fileInfo["isCodeRules"] = false;
            fileInfo["extName"] = string.IsNullOrEmpty(file.FileExtName) ? file.FileLastVerExtName : file.FileExtName;

            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("fileId")))
            {
                int fileId = Convert.ToInt32(PageHelper.GetRequestValue("fileId"));
                bool isVierDraft = false;
                WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(WebsiteUtility.CurrentUserToken, fileId, out int calPermission, "");
                isVierDraft = (calPermission & (int)DocPermMask.DMERMS_DOC_MASK_IS_DRAFT) > 0 ? true : false;
                fileInfo["isViewDraft"] = isVierDraft;//草稿权限

            }

            bool isViewCompressed = false;


            int retParentFolderId = Convert.ToInt32(file.FilePath.Split("\\", StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(retParentFolderId, out IEDoc2Folder folderInfo);
            if (folderInfo != null)
            {                
                if (!string.IsNullOrWhiteSpace(file.FileRemark) 
                    && file.FileRemark.StartsWith("_$&compr_essed&$=") 
                    && retParentFolderId == 6)//文件为压缩包
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(file.ParentFolderId, out IEDoc2Folder folder);
                    if (folder != null &&
                        folder.FolderCode.Contains("_$&compr_essed&$=", StringComparison.OrdinalIgnoreCase))//解压文件夹
                    {                       
                        var str = folder.FolderName.Split('_');
                        var srcFileId = Convert.ToInt32(str[0]);
                        var srcVerId = Convert.ToInt32(str[1]);
                        WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, srcFileId, out int srcPerm);
                        isViewCompressed = true;
                        nPermission = srcPerm;
                        fileInfo["compressedFileId"] = srcFileId;
                        fileInfo["compressedFileVerId"] = srcVerId;
                    }
                }
                string special = PageHelper.GetConfigurationSettingsValue("ErmsSpecialFolderCode", "erms");//获取web.config    
                fileInfo["isErmsSplitFileName"] = folderInfo.FolderCode.Contains(special, StringComparison.OrdinalIgnoreCase) || isViewCompressed;
            }
            fileInfo["isViewCompressed"] = isViewCompressed;

            if (nPermission == 0)
            {
                fileInfo["sourcePermission"] = 0;
                nPermission = 1;
            }
            fileInfo["permission"] = nPermission;
            fileInfo["canExtEdit"] = CheckFileExtension(file.FileId) && !CheckISOFile(file.FileId);


            string code = PageHelper.GetFormValue("code", "");//文件发布code
            if (!string.IsNullOrWhiteSpace(code))
            {
                string verifyCode = Guid.NewGuid().ToString("N");
                if (code.StartsWith("A"))//document
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out IEDoc2FilePublish filePublish);
                    if (filePublish != null && filePublish.PublishAuthType == 2)
                    {
                        string md5Pwd = WebsiteUtility.CurrentPublishPwe(code);
                        if(Cryptography.MD5Encode(filePublish.Publish_Password).ToLower() != md5Pwd)
                        {
                            verifyCode = "";
                        }
                    }
                }
                else
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFolderPublisInfoByCode(code, out IEDoc2FolderPublish folderPublish);
                    if (folderPublish != null && folderPublish.PublishAuthType == 2)
                    {
                        string md5Pwd = WebsiteUtility.CurrentPublishPwe(code);
                        if (Cryptography.MD5Encode(folderPublish.Publish_Password).ToLower() != md5Pwd)
                        {
                            verifyCode = "";
                        }
                    }

                }
                if (!string.IsNullOrWhiteSpace(verifyCode))
                {
                    //grab_download_permission 允许客户端下载的有效期为30分钟
                    WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", verifyCode, code, TimeSpan.FromMinutes(30));
                    fileInfo["verifyCode"] = verifyCode;
                }

            }
            return fileInfo;
        }

        /// <summary>
        /// 判断是否是ISO文件，如果是，就不能新建在线编辑功能。
        /// </summary>
        /// <param name="QueryFileId"></param>
        /// <returns></returns>
        private bool CheckISOFile(int QueryFileId)
        {
            string url;
            bool isUsableExecute;
            // A non-empty custom operation URL for this file counts as a match. The flag returned
            // alongside it is not used.
            WebsiteUtility.Instance.DocumentManagement.GetCustomOperationUrl(this.GetTokenByCondition(), QueryFileId, 2, out url, out isUsableExecute, 0);
            if (!string.IsNullOrEmpty(url))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查文件后缀名是否可以在线编辑
        /// </summary>
        private bool CheckFileExtension(int QueryFileId)
        {
            IEDoc2File file;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(QueryFileId, out file);
            // A file with no versions has an empty extension, which never matches a registered
            // type, so editing is refused.
            IEDoc2FileVer version = WebsiteUtility.Instance.EDoc2FileManagement.GetLastVersion(file.FileId, file.FileType);
            string fileExt = version == null ? "" : version.File_VerExtName;

            Dictionary<string, IFileType> fileTypes = new Dictionary<string, IFileType>();
            WebsiteUtility.Instance.DocumentManagement.GetFileTypes(GetTokenByCondition(), out fileTypes);
            bool IsCanExtEdit = false;
            foreach (var fileType in fileTypes)
            {
                // Registered extensions are stored without a leading dot, so one is added before a
                // case-insensitive comparison with the version's extension. For example, "DOCX"
                // matches ".docx".
                if (("." + fileType.Value.ExtensionName).ToLower() == fileExt.ToLower() && fileType.Value.CanExtEdit)
                {
                    IsCanExtEdit = true;
                    break;
                }

            }
            return IsCanExtEdit;
        }

        private void GetUploadTypes(Dictionary<string, object> result)
        {

            result["uploadTypes"] = GetUploadTypesDictList();
        }

        private List<Dictionary<string, object>> GetUploadTypesDictList()
        {
            List<Dictionary<string, object>> uploadTypesList = new List<Dictionary<string, object>>();

            Dictionary<string, object> uploadTypeDict;
            List<MelvoZa.Document.UploadType> uploadTypes;
            WebsiteUtility.Instance.DocumentManagement.GetUploadTypes(out uploadTypes);
            var license = WebsiteUtility.Instance.SystemManagement.GetLicenseInfo();
            var enableISOModule = license.EnabledModules.Contains("ISO");
            foreach (MelvoZa.Document.UploadType uploadType in uploadTypes)
            {
                if (enableISOModule == false && uploadType.Id != 0)
                    continue;
                uploadTypeDict = new Dictionary<string, object>();
                uploadTypeDict["id"] = uploadType.Id;
                uploadTypeDict["name"] = uploadType.Name;
                uploadTypeDict["url"] = uploadType.Url;

                uploadTypesList.Add(uploadTypeDict);
            }
            return uploadTypesList;
        }
    }
}
