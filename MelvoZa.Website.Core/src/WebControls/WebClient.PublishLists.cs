using MelvoZa.Document;
using NPOI.XWPF.UserModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        #region "共享文件的列表显示 - 新"

        public void GetPublishListByQuery(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32(result["pageNum"].ToString());
            int pageSize = Convert.ToInt32(result["pageSize"].ToString());
            int userId = Convert.ToInt32(result["userId"].ToString());
            int isOverdue = Convert.ToInt32(result["isOverdue"].ToString());
            string fileName = Convert.ToString(result["fileName"].ToString());
            string orderField = Convert.ToString(result["orderField"].ToString());
            bool orderDesc = Convert.ToBoolean(result["orderDesc"].ToString());
            int fileTotalCount = 0;
            int folderTotalCount = 0;

            pageNum = pageNum > 0 ? pageNum : 1;
            pageSize = pageSize > 0 ? pageSize : 10;

            List<IEDoc2FilePublish> searchPublishFile = null;
            WebsiteUtility.Instance.DocumentManagement.GetAllPublishedFileFldByQuery(this.GetTokenByCondition(), pageNum, pageSize, userId, fileName, isOverdue, orderField, orderDesc, ref searchPublishFile, ref fileTotalCount);
            List<Dictionary<string, object>> Files = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> Folders = new List<Dictionary<string, object>>();
            Dictionary<string, object> dic;

            #region effecient contact user name
            List<int> userIds = new List<int>();
            ConcurrentDictionary<int, MelvoZa.Dto.Org.BasicInfo> userNames = new ConcurrentDictionary<int, Dto.Org.BasicInfo>();
            if (searchPublishFile != null && searchPublishFile.Count > 0)
                userIds.AddRange(searchPublishFile.Select(x => x.UserId));

            if (userIds.Count > 0)
                userNames = MelvoZa.OrgServiceFactory.UserService.GetBasicInfos(userIds);

            #endregion

            if (searchPublishFile != null && searchPublishFile.Count > 0)
            {
                foreach (IEDoc2FilePublish filePublish in searchPublishFile)
                {
                    dic = new Dictionary<string, object>();
                    dic["Type"] = 2;
                    dic["Publish_Name"] = filePublish.Publish_Name;
                    MelvoZa.Dto.Org.BasicInfo userBaseInfo;
                    dic["currentOperator"] = userNames.TryGetValue(filePublish.UserId, out userBaseInfo) ? userBaseInfo.Name + " (" + userBaseInfo.Account + ")" : "";
                    dic["Publish_Permission"] = filePublish.Publish_Permission;
                    dic["Publish_Code"] = filePublish.Publish_Code;
                    dic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                    dic["PublishSurplusTime"] = ConvertRemainTime(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                    dic["Publish_EndTime"] = filePublish.Publish_EndTime;
                    dic["currentOperatorId"] = filePublish.UserId;
                    dic["PublishAuthType"] = filePublish.PublishAuthType;
                    dic["Publish_Recursive"] = "";
                    dic["Publish_RefuseFolderIds"] = "";
                    dic["Publish_RefuseFileIds"] = "";
                    dic["Publish_Remark"] = filePublish.Publish_Remark;
                    dic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                    Files.Add(dic);
                }
            }

            result["files"] = Files;
            result["totalCount"] = (fileTotalCount) + (folderTotalCount);
            result["folders"] = Folders;
        }

        protected void GetPublishFilesByQuery(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            int userId = Convert.ToInt32((string)Context.Request.Form["userId"]);
            int isOverdue = Convert.ToInt32((string)Context.Request.Form["isOverdue"]);
            string fileName = Convert.ToString((string)Context.Request.Form["fileName"]);
            string orderField = Convert.ToString((string)Context.Request.Form["orderField"]);
            bool orderDesc = Convert.ToBoolean((string)Context.Request.Form["orderDesc"]);
            int totalCount = 0;

            pageNum = pageNum > 0 ? pageNum : 1;
            pageSize = pageSize > 0 ? pageSize : 10;

            List<IEDoc2FilePublish> searchPublishFile = null;
            WebsiteUtility.Instance.DocumentManagement.GetAllPublishedFileFldByQuery(this.GetTokenByCondition(), pageNum, pageSize, userId, fileName, isOverdue, orderField, orderDesc, ref searchPublishFile, ref totalCount);
            List<Dictionary<string, object>> Files = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> Folders = new List<Dictionary<string, object>>();

            if (searchPublishFile != null && searchPublishFile.Count() > 0)
            {
                foreach (IEDoc2FilePublish filePublish in searchPublishFile)
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    if (filePublish.Publish_DocType == 2)
                    {
                        dic["id"] = filePublish.Publish_DocId;
                        dic["ParentFolder_Id"] = filePublish.FolderId;
                        dic["Publish_Name"] = filePublish.Publish_Name;
                        dic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                        dic["Publish_EndTime"] = filePublish.Publish_EndTime;
                        dic["currentOperator"] = filePublish.UserName == null ? "" : filePublish.UserName;
                        dic["currentOperatorId"] = filePublish.UserId;
                        dic["Publish_Code"] = filePublish.Publish_Code;
                        dic["Publish_Permission"] = filePublish.Publish_Permission;
                        dic["PublishAuthType"] = filePublish.PublishAuthType;
                        dic["Type"] = filePublish.Publish_DocType;
                        dic["Publish_Docnum"] = filePublish.Publish_DocNum;
                        dic["Publish_Recursive"] = filePublish.Publish_Recursive;
                        dic["Publish_RefuseFolderIds"] = filePublish.Publish_RefuseFolderIds;
                        dic["Publish_RefuseFileIds"] = filePublish.Publish_RefuseFileIds;
                        dic["Publish_Remark"] = filePublish.Publish_Remark;
                        dic["PublishSurplusTime"] = ConvertRemainTime(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                        dic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                        Files.Add(dic);
                    }
                    else
                    {
                        dic["id"] = filePublish.FolderId;
                        dic["ParentFolder_Id"] = filePublish.FolderId;
                        dic["Publish_Name"] = filePublish.Publish_Name;
                        dic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                        dic["Publish_EndTime"] = filePublish.Publish_EndTime;
                        dic["currentOperator"] = filePublish.UserName == null ? "" : filePublish.UserName;
                        dic["currentOperatorId"] = filePublish.UserId;
                        dic["Publish_Code"] = filePublish.Publish_Code;
                        dic["Publish_Permission"] = filePublish.Publish_Permission;
                        dic["PublishAuthType"] = filePublish.PublishAuthType;
                        dic["Type"] = filePublish.Publish_DocType;
                        dic["Publish_Docnum"] = filePublish.Publish_DocNum;
                        dic["Publish_Recursive"] = filePublish.Publish_Recursive;
                        dic["Publish_RefuseFolderIds"] = filePublish.Publish_RefuseFolderIds;
                        dic["Publish_RefuseFileIds"] = filePublish.Publish_RefuseFileIds;
                        dic["Publish_Remark"] = filePublish.Publish_Remark;
                        dic["PublishSurplusTime"] = ConvertRemainTime(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                        dic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                        Folders.Add(dic);
                    }
                }
            }

            result["files"] = Files;
            result["totalCount"] = totalCount;
            result["folders"] = Folders;
        }

        protected void GetPublishFiles(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            bool desc = PageHelper.GetFormValue("desc", false);
            string feild = PageHelper.GetFormValue("feild", "Publish_BeginTime");
            int totalCount = 0;
            List<IEDoc2FilePublish> searchPublishFile;
            List<IEDoc2FolderPublish> searchPublishFolder;
            WebsiteUtility.Instance.DocumentManagement.GetAllPublishedFileFld(this.GetTokenByCondition(), out searchPublishFile, out searchPublishFolder);
            result["total"] = searchPublishFile.Count + searchPublishFolder.Count;
            List<object> searchResult = new List<object>(searchPublishFile.Count + searchPublishFolder.Count);
            searchResult.AddRange(searchPublishFolder);
            searchResult.AddRange(searchPublishFile);
            var seaPage = searchResult.Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
            searchPublishFolder = seaPage.Where(x => x.GetType().Name[6] == 'o').Select(x => (IEDoc2FolderPublish)x).ToList();
            searchPublishFile = seaPage.Where(x => x.GetType().Name[6] == 'i').Select(x => (IEDoc2FilePublish)x).ToList();
            totalCount = searchPublishFolder.Count + searchPublishFile.Count;


            List<Dictionary<string, object>> Files = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> Folders = new List<Dictionary<string, object>>();

            // 联系人名称用此变量缓存，减少数据库查询
            #region effecient contact user name
            Dictionary<string, object> dic, folderDic;
            List<int> userIds = new List<int>();
            ConcurrentDictionary<int, MelvoZa.Dto.Org.BasicInfo> userNames = new ConcurrentDictionary<int, Dto.Org.BasicInfo>();
            if (searchPublishFile != null && searchPublishFile.Count > 0)
                userIds.AddRange(searchPublishFile.Select(x => x.UserId));
            if (searchPublishFolder != null && searchPublishFolder.Count > 0)
                userIds.AddRange(searchPublishFolder.Select(x => x.UserId));

            if (userIds.Count > 0)
                userNames = MelvoZa.OrgServiceFactory.UserService.GetBasicInfos(userIds);

            #endregion

            if (searchPublishFile != null)
            {
                foreach (IEDoc2FilePublish filePublish in searchPublishFile)
                {
                    dic = new Dictionary<string, object>();
                    dic["Publish_Name"] = filePublish.Publish_Name;
                    dic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                    dic["Publish_EndTime"] = filePublish.Publish_EndTime;
                    MelvoZa.Dto.Org.BasicInfo userBaseInfo;
                    dic["currentOperator"] = userNames.TryGetValue(filePublish.UserId, out userBaseInfo) ? userBaseInfo.Name : "";
                    dic["currentOperatorId"] = filePublish.UserId;
                    dic["Publish_Code"] = filePublish.Publish_Code;
                    dic["Publish_Permission"] = filePublish.Publish_Permission;
                    dic["PublishAuthType"] = filePublish.PublishAuthType;
                    dic["Type"] = 2;
                    dic["Publish_Password"] = filePublish.Publish_Password;
                    dic["Publish_Recursive"] = "";
                    dic["Publish_RefuseFolderIds"] = "";
                    dic["Publish_RefuseFileIds"] = "";
                    dic["Publish_Remark"] = filePublish.Publish_Remark;
                    dic["PublishSurplusTime"] = ConvertRemainTime(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                    dic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                    dic["Publish_DownLoadTime"] = filePublish.Publish_DownLoadTime;
                    Files.Add(dic);
                }
            }

            if (searchPublishFolder != null)
            {
                foreach (IEDoc2FolderPublish folderPublish in searchPublishFolder)
                {
                    IEDoc2Folder folder;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderPublish.FolderId, out folder);

                    string name = "";
                    if (folder != null)
                    {
                        name = folder.FolderName;
                    }

                    folderDic = new Dictionary<string, object>();
                    folderDic["FolderPath"] = folder?.FolderPath;
                    folderDic["ParentFolderId"] = folder?.ParentFolderId;
                    folderDic["id"] = folderPublish.FolderId;
                    folderDic["Publish_Name"] = name;
                    folderDic["Publish_BeginTime"] = folderPublish.Publish_BeginTime;
                    folderDic["Publish_EndTime"] = folderPublish.Publish_EndTime;
                    folderDic["Publish_DownLoadTime"] = folderPublish.Publish_DownLoadTime;
                    MelvoZa.Dto.Org.BasicInfo userBaseInfo;
                    folderDic["currentOperator"] = userNames.TryGetValue(folderPublish.UserId, out userBaseInfo) ? userBaseInfo.Name : "";
                    folderDic["Publish_CreateName"] = folder?.FolderCreateOperatorName;
                    folderDic["Publish_ModifyName"] = folder?.FolderModifyOperatorName;
                    folderDic["currentOperatorId"] = folderPublish.UserId;
                    folderDic["Publish_Code"] = folderPublish.Publish_Code;
                    folderDic["Publish_Permission"] = folderPublish.Publish_Permission;
                    folderDic["PublishAuthType"] = folderPublish.PublishAuthType;
                    folderDic["Type"] = 1;
                    folderDic["Publish_Password"] = folderPublish.Publish_Password;
                    folderDic["Publish_Recursive"] = folderPublish.Publish_Recursive;
                    folderDic["Publish_RefuseFolderIds"] = folderPublish.Publish_RefuseFolderIds;
                    folderDic["Publish_RefuseFileIds"] = folderPublish.Publish_RefuseFileIds;
                    folderDic["Publish_Remark"] = folderPublish.Publish_Remark;
                    folderDic["PublishSurplusTime"] = ConvertRemainTime(folderPublish.Publish_BeginTime, folderPublish.Publish_EndTime);
                    folderDic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(folderPublish.Publish_BeginTime, folderPublish.Publish_EndTime);
                    Folders.Add(folderDic);
                }
            }

            result["files"] = desc ? Files.OrderBy(x => x[feild]) : Files.OrderByDescending(x => x[feild]);
            result["folders"] = desc ? Folders.OrderBy(x => x[feild]) : Folders.OrderByDescending(x => x[feild]);
            result["totalcount"] = totalCount;
            result["result"] = 0;
        }

        private string ConvertRemainTime(DateTime begin, DateTime end)
        {
            if (DateTime.Now > begin)
                begin = DateTime.Now;
            string time = "";
            long minute = (begin.Ticks - end.Ticks) / 10000000 / 60;
            if (minute < 60 && minute > 0)
            {
                time = minute.ToString();
            }
            else if ((begin - end).Days == 0)
            {
                if ((end - begin).TotalHours > 0)
                    time = string.Format("{0}" + SR.GetString("Archive_Hour"), Convert.ToInt32((end - begin).TotalHours).ToString());
            }
            else if (begin.Year == end.Year)
            {
                time = string.Format("{0}" + SR.GetString("report_DayCn"), (end - begin).Days.ToString());
            }
            else if (begin.Year < end.Year)
            {
                if ((end - begin).Days > 356)
                {
                    time = string.Format("{0}" + SR.GetString("report_Year"), (end - begin).Days / 356);
                }
                else
                {
                    time = string.Format("{0}" + SR.GetString("report_DayCn"), (end - begin).Days.ToString());
                }
            }
            if (end.ToString() == DateTime.MaxValue.Date.ToString())
            {
                time = SR.GetString("noExpiration");
            }
            else if (begin > end)
            {
                time = SR.GetString("hasExpired");
            }
            return time;
        }

        private string ConvertRemainTimeOriginal(DateTime begin, DateTime end)
        {
            if (DateTime.Now > begin)
                begin = DateTime.Now;
            string time = "";
            long minute = (begin.Ticks - end.Ticks) / 10000000 / 60;
            if (minute < 60 && minute > 0)
            {
                time = "A " + minute.ToString("00000");
            }
            else if ((begin - end).Days == 0)
            {
                if ((end - begin).TotalHours > 0)
                    time = string.Format("B {0}", Convert.ToInt32((end - begin).TotalHours).ToString("00000"));
            }
            else if (begin.Year == end.Year)
            {
                time = string.Format("C {0}", (end - begin).Days.ToString("00000"));
            }
            else if (begin.Year < end.Year)
            {
                if ((end - begin).Days > 356)
                {
                    time = string.Format("D {0}", ((end - begin).Days / 356).ToString("00000"));
                }
                else
                {
                    time = string.Format("C {0}", (end - begin).Days.ToString("00000"));
                }
            }
            if (end == DateTime.MinValue.Date)
            {
                time = SR.GetString("E");
            }
            else if (begin > end)
            {
                time = SR.GetString("0");
            }
            return time;
        }

        protected void GetPublishFilesSort(Dictionary<string, object> result)
        {
            string sortField = Context.Request.Form["sortField"];
            bool sortDesc = Convert.ToBoolean((string)Context.Request.Form["sortDesc"]);
            List<IEDoc2FilePublish> searchPublishFile;
            List<IEDoc2FolderPublish> searchPublishFolder;

            WebsiteUtility.Instance.DocumentManagement.GetAllPublishedFileFld(this.GetTokenByCondition(), sortField, sortDesc, out searchPublishFile, out searchPublishFolder);
            List<Dictionary<string, object>> Files = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> Folders = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> FilesFolders = new List<Dictionary<string, object>>();

            Dictionary<string, object> dic, folderDic;

            // 联系人名称用此变量缓存，减少数据库查询
            #region effecient contact user name
            List<int> userIds = new List<int>();
            ConcurrentDictionary<int, MelvoZa.Dto.Org.BasicInfo> userNames = new ConcurrentDictionary<int, Dto.Org.BasicInfo>();
            if (searchPublishFile != null && searchPublishFile.Count > 0)
                userIds.AddRange(searchPublishFile.Select(x => x.UserId));
            if (searchPublishFolder != null && searchPublishFolder.Count > 0)
                userIds.AddRange(searchPublishFolder.Select(x => x.UserId));

            if (userIds.Count > 0)
                userNames = MelvoZa.OrgServiceFactory.UserService.GetBasicInfos(userIds);

            #endregion


            if (searchPublishFile != null)
            {
                foreach (IEDoc2FilePublish filePublish in searchPublishFile)
                {
                    dic = new Dictionary<string, object>();
                    dic["Publish_Name"] = filePublish.Publish_Name;
                    dic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                    dic["Publish_EndTime"] = filePublish.Publish_EndTime;
                    MelvoZa.Dto.Org.BasicInfo userBaseInfo;
                    dic["currentOperator"] = userNames.TryGetValue(filePublish.UserId, out userBaseInfo) ? userBaseInfo.Name : "";
                    dic["currentOperatorId"] = filePublish.UserId;
                    dic["Publish_Code"] = filePublish.Publish_Code;
                    dic["Publish_Permission"] = filePublish.Publish_Permission;
                    dic["PublishAuthType"] = filePublish.PublishAuthType;
                    dic["Type"] = 2;
                    dic["Publish_Password"] = filePublish.Publish_Password;
                    dic["Publish_Recursive"] = "";
                    dic["Publish_RefuseFolderIds"] = "";
                    dic["Publish_RefuseFileIds"] = "";
                    dic["PublishSurplusTime"] = ConvertRemainTime(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                    dic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                    dic["docFileInfo"] = FilesFolders;
                    Files.Add(dic);
                }
            }

            if (searchPublishFolder != null)
            {
                foreach (IEDoc2FolderPublish folderPublish in searchPublishFolder)
                {
                    folderDic = new Dictionary<string, object>();
                    folderDic["id"] = folderPublish.FolderId;
                    folderDic["Publish_Name"] = folderPublish.Publish_Name;
                    folderDic["Publish_BeginTime"] = folderPublish.Publish_BeginTime;
                    folderDic["Publish_EndTime"] = folderPublish.Publish_EndTime;
                    MelvoZa.Dto.Org.BasicInfo userBaseInfo;
                    folderDic["currentOperator"] = userNames.TryGetValue(folderPublish.UserId, out userBaseInfo) ? userBaseInfo.Name : "";
                    folderDic["currentOperatorId"] = folderPublish.UserId;
                    folderDic["Publish_Code"] = folderPublish.Publish_Code;
                    folderDic["Publish_Permission"] = folderPublish.Publish_Permission;
                    folderDic["PublishAuthType"] = folderPublish.PublishAuthType;
                    folderDic["Type"] = 1;
                    folderDic["Publish_Password"] = folderPublish.Publish_Password;
                    folderDic["Publish_Recursive"] = folderPublish.Publish_Recursive;
                    folderDic["Publish_RefuseFolderIds"] = folderPublish.Publish_RefuseFolderIds;
                    folderDic["Publish_RefuseFileIds"] = folderPublish.Publish_RefuseFileIds;
                    folderDic["PublishSurplusTime"] = ConvertRemainTime(folderPublish.Publish_BeginTime, folderPublish.Publish_EndTime);
                    folderDic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(folderPublish.Publish_BeginTime, folderPublish.Publish_EndTime);
                    Folders.Add(folderDic);
                }
            }

            result["files"] = Files;
            result["folders"] = Folders;
        }

        protected void GetPublishFilesFoldersSort(Dictionary<string, object> result)
        {
            string sortField = Context.Request.Form["sortField"];
            bool sortDesc = Convert.ToBoolean((string)Context.Request.Form["sortDesc"]);
            int pageIndex = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            int totalCount = 0;

            List<IEDoc2FilePublish> searchResult;
            WebsiteUtility.Instance.DocumentManagement.GetPublishedFileFldLimit(this.GetTokenByCondition(), sortField, sortDesc, pageSize, pageIndex, out searchResult, out totalCount);

            List<Dictionary<string, object>> fileFolderPublic = new List<Dictionary<string, object>>();
            Dictionary<string, object> tempDic;
            foreach (IEDoc2FilePublish filePublish in searchResult)
            {
                tempDic = new Dictionary<string, object>();
                tempDic["Publish_Name"] = filePublish.Publish_Name;
                tempDic["ParentFolder_Id"] = filePublish.FolderId;
                tempDic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                tempDic["Publish_EndTime"] = filePublish.Publish_EndTime;
                tempDic["currentOperator"] = filePublish.UserName;
                tempDic["id"] = filePublish.Publish_DocType == 1 ? filePublish.FolderId : filePublish.Publish_DocId;
                tempDic["Publish_Name"] = filePublish.Publish_Name;
                tempDic["Publish_BeginTime"] = filePublish.Publish_BeginTime;
                tempDic["Publish_EndTime"] = filePublish.Publish_EndTime;
                tempDic["currentOperatorId"] = filePublish.UserId;
                tempDic["Publish_Code"] = filePublish.Publish_Code;
                tempDic["Publish_Permission"] = filePublish.Publish_Permission;
                tempDic["PublishAuthType"] = filePublish.PublishAuthType;
                tempDic["Type"] = filePublish.Publish_DocType;
                tempDic["Publish_Password"] = filePublish.Publish_Password;
                tempDic["Publish_Recursive"] = "";
                tempDic["Publish_RefuseFolderIds"] = "";
                tempDic["Publish_RefuseFileIds"] = "";
                tempDic["Publish_DownLoadTime"] = filePublish.Publish_DownLoadTime;
                tempDic["Publish_Remarktitle"] = filePublish.Publish_Remark;
                tempDic["PublishSurplusTime"] = ConvertRemainTime(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                tempDic["PublishSurplusTimeOriginal"] = ConvertRemainTimeOriginal(filePublish.Publish_BeginTime, filePublish.Publish_EndTime);
                tempDic["Publish_PreviewTimes"] = filePublish.Publish_PreviewTimes;
                tempDic["Publish_DocNum"] = filePublish.Publish_DocNum;
                tempDic["Publish_DocId"] = filePublish.Publish_DocId;
                tempDic["Publish_DocName"] = filePublish.Publish_DocName;
                tempDic["Publish_DocType"] = filePublish.Publish_DocType;
                if (filePublish.Publish_DocType == 1)
                {
                    IEDoc2Folder folder;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(filePublish.FolderId, out folder);
                    if (folder != null)
                    {
                        tempDic["FolderPath"] = folder.FolderPath;
                    }
                }
                fileFolderPublic.Add(tempDic);
            }

            result["totalCount"] = totalCount;
            result["fileFolderPublic"] = fileFolderPublic;
        }

        protected void GetMyPublishFilesList(Dictionary<string, object> result)
        {
            string code = Context.Request.Form["code"];
            List<IEDoc2FilePublishDetail> searchResult;
            WebsiteUtility.Instance.DocumentManagement.GetPublishFilesByCode(code, out searchResult);
            List<Dictionary<string, object>> filePublicList = new List<Dictionary<string, object>>();
            Dictionary<string, object> tempDic;
            foreach (IEDoc2FilePublishDetail pubFile in searchResult)
            {
                tempDic = new Dictionary<string, object>();
                tempDic["Publish_Name"] = pubFile.FileName;
                tempDic["ParentFolder_Id"] = pubFile.FolderId;
                tempDic["id"] = pubFile.FileId;
                tempDic["Publish_Code"] = pubFile.Publish_Code;
                filePublicList.Add(tempDic);
            }
            result["filePublicList"] = filePublicList;
        }

        #endregion
    }
}
