using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.PermCtrl;
using MelvoZa.Document;
using static MelvoZa.Document.DocView;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using System.Net;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        /// <summary>
        /// 获取指定页指定大小的文件夹的子文件（文件）
        /// </summary>
        /// <param name="result">返回结果（以0为成功！）</param>
        /// <remarks>pageSize:页大小</remarks>
        /// <remarks>pageCount:总页数</remarks>
        /// <remarks>total:文件总数</remarks>
        /// <remarks>info:文件列表概要</remarks>
        protected void GetChildFileListPageByFolderIdAndFileName(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string folderId = PageHelper.GetRequestValue("folderId");//文件夹id
            string fileName = PageHelper.GetRequestValue("fileName");//文件名
            string isRecursive = PageHelper.GetRequestValue("recursive");//是否递归子文件夹
            string pageSize = PageHelper.GetRequestValue("pageSize");//每页大小
            string pageNum = PageHelper.GetRequestValue("pageNum");//当前页码（第一页：1）
            string onlyShowFileType = PageHelper.GetRequestValue("onlyShowFileType");//本次要展示的文件类型
            string noneShowFileType = PageHelper.GetRequestValue("noneShowFileType");//本次不展示的文件类型
            // 分页参数
            int pageIndex = 1;
            if (!int.TryParse(pageNum, out pageIndex))
                pageIndex = 1;
            int pageCount = 10;
            if (!int.TryParse(pageSize, out pageCount))
                pageCount = 10;
            // 内外参数转换
            int fId;
            if (!int.TryParse(folderId, out fId))
                fId = 1;
            IEDoc2File file;
            bool recursive;
            if (!bool.TryParse(isRecursive, out recursive))
                recursive = false;
            int returnValue = WebsiteUtility.Instance.DocumentManagement.ExistsFile(token, fId, fileName, recursive, out file);
            List<IEDoc2File> fileList = new List<IEDoc2File>();
            if (returnValue == 0)
            {
                if (file != null && file.FileId > 0 && file.FileType == 2)
                {
                    fileList.Add(file);
                }
                result["pageSize"] = pageCount;
                result["pageCount"] = pageIndex;
                result["total"] = fileList.Count;
            }
            if (!string.IsNullOrEmpty(onlyShowFileType) || (!string.IsNullOrEmpty(onlyShowFileType) && !string.IsNullOrEmpty(noneShowFileType)))
            {
                string[] onlyShowFileTypes = onlyShowFileType.Split(',');
                fileList = fileList.Where(fileInfo => onlyShowFileTypes.Contains(fileInfo.FileExtName)).ToList();
            }
            else if (string.IsNullOrEmpty(onlyShowFileType) && !string.IsNullOrEmpty(noneShowFileType))
            {
                string[] noneShowFileTypes = noneShowFileType.Split(',');
                fileList = fileList.Where(fileInfo => !noneShowFileTypes.Contains(fileInfo.FileExtName)).ToList();
            }
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (IEDoc2File f in fileList)
            {
                list.Add(GetFileDict(f, token));
            }
            result["info"] = list;
        }

        /// <summary>
        /// 将文档视图信息转换为字典
        /// </summary>
        /// <param name="docViewInfo">文档视图信息</param>
        protected Dictionary<string, object> MapDocviewInfoToDict(DocViewInfo docViewInfo)
        {
            var fout = new Dictionary<string, object>();
            fout["viewMode"] = docViewInfo.ViewName;
            fout["entryId"] = docViewInfo.EntryId;
            fout["entryType"] = docViewInfo.EntryType;
            fout["configString"] = docViewInfo.ConfigString;
            fout["isDefault"] = docViewInfo.IsDefault;
            return fout;
        }

        /// <summary>
        /// 获取指定文件夹的子目录及子文件信息（外部分享获取文件夹信息）
        /// </summary>
        /// <param name="result">返回结果（以0为成功！）</param>
        protected void GetFolderChildren(Dictionary<string, object> result)
        {
            #region 外部分享文件夹浏览begin
            string code = (string)this.Context.Request.Form["code"];
            string token = WebsiteUtility.CurrentUserToken;
            if (!string.IsNullOrEmpty(code))
            {
                MelvoZa.Document.IEDoc2FilePublish publish2 = null;
                if (!string.IsNullOrEmpty(code))
                {
                    WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(code, out publish2);
                }

                if (publish2 != null && publish2.PublishAuthType == 2)
                {
                    //设置了密码
                    string hp = WebsiteUtility.CurrentPublishPwe(code);

                    if (MelvoZa.Common.Cryptography.MD5Encode(publish2.Publish_Password).ToLower() != hp)
                    {
                        result["result"] = 5;
                        return;
                    }
                }
                //防止外链地址替换
                string returnkey = System.Guid.NewGuid().ToString("N");
                WebsiteUtility.Instance.SystemManagement.SetCacheObject("File_Download_Verify_Code", returnkey, code, new TimeSpan(0, 30, 0));
                result["verifyCode"] = returnkey;

                //切换到分享帐户
                ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out token);

                if (string.IsNullOrEmpty(token))
                {
                    result["result"] = 1;//未指定用户
                    return;
                }
            }
            #endregion 外部分享文件夹浏览end

            string s_fid = (string)this.Context.Request.Form["fid"];

            int fid;
            if (!int.TryParse(s_fid, out fid)) return;
            string argsXml = (string)this.Context.Request.Form["argsXml"];
            if (argsXml == null) argsXml = "";

            argsXml = WebUtility.UrlDecode(argsXml);

            string methodInfo = "GetFolderChildren>>fid:" + s_fid;
            var sw = Stopwatch.StartNew();

            var sw2 = System.Diagnostics.Stopwatch.StartNew();

            //是否计算权限,业务端时传入true
            var noCalcPerm = PageHelper.GetFormValue("noCalcPerm", false);
            IEDoc2Folder folderInfo;
            Dictionary<string, object> thisFolder;
            IDocListInfo docListInfo;
            int errValue = WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(token, fid, argsXml, out folderInfo, out thisFolder, out docListInfo, noCalcPerm);

            sw2.Stop();
            EDoc2Utility.WriteDocListLog(string.Format("{0}>>right list GetFolderChildren total time:{1}ms", methodInfo, sw2.ElapsedMilliseconds));

            result["result"] = errValue;
            if (errValue != 0) return;

            if (thisFolder == null)
            {
                result["result"] = 5;//没有权限
            }

            result["folderName"] = folderInfo.FolderName;
            result["folderId"] = fid;
            IDocListInfoNew docListInfo2 = new IDocListInfoNew();
            docListInfo2.InfoItems = docListInfo.InfoItems.Select(d => new DocInfoItemNew()
            {
                name = d.Name,
                width = d.Width.ToString()
            }).ToList();
            docListInfo2.FilesInfo = docListInfo.FilesInfo;
            docListInfo2.FoldersInfo = docListInfo.FoldersInfo;
            docListInfo2.Settings = docListInfo.Settings;
            result["docListInfo"] = docListInfo2;
            if (thisFolder != null)
            {
                result["thisFolder"] = thisFolder;
                if (folderInfo.FolderId == 1)
                {
                    thisFolder["name"] = WebsiteUtility.GetCompanyName();                    
                }
                else if (folderInfo.ParentFolderId == 2)
                {
                    thisFolder["name"] = WebsiteUtility.GetPersonalSpaceName();
                }
            }
            //加载团队文件夹信息（为了网页快速点击文件夹识别）
            if (folderInfo.FolderPath.StartsWith(_topTeamFolderId.ToString() + "\\"))
            {
                LoadFolderOfTeamInfo(docListInfo, token, code);
            }
            //外部分享文件夹浏览
            if (!string.IsNullOrEmpty(code))
            {
                docListInfo.FilesInfo.ForEach(fileInfo => fileInfo.Add("nowDownloadCount", WebsiteUtility.Instance.LogManagement.GetPublishFileDownloadCount(Convert.ToInt32(fileInfo["id"]), code)));
                docListInfo.FilesInfo.ForEach(fileInfo => fileInfo.Add("nowPreviewCount", WebsiteUtility.Instance.LogManagement.GetFilePublishPreviewCount(Convert.ToInt32(fileInfo["id"]), code)));
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
            }
            sw.Stop();
            EDoc2Utility.WriteDocListLog(string.Format("{0}>>total time:{1}ms", methodInfo, sw.ElapsedMilliseconds));
        }

        /// <summary>
        /// 获取个人空间指定文件夹的子目录及子文件信息（外部分享获取文件夹信息）
        /// </summary>
        /// <param name="result">返回结果（以0为成功！）</param>
        protected void GetPersonFolderChildren(Dictionary<string, object> result)
        {
            #region 外部分享文件夹浏览begin

            string code = (string)this.Context.Request.Form["code"];
            string token = WebsiteUtility.CurrentUserToken;
            if (!string.IsNullOrEmpty(code))
            {
                MelvoZa.Document.IEDoc2FilePublish publish2 = null;
                WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(code, out publish2);
                if (publish2 != null && publish2.PublishAuthType == 2)
                {
                    //设置了密码
                    string hp = WebsiteUtility.CurrentPublishPwe(code);

                    if (MelvoZa.Common.Cryptography.MD5Encode(publish2.Publish_Password).ToLower() != hp)
                    {
                        result["result"] = 5;
                        return;
                    }
                }

                ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out token);

                if (string.IsNullOrEmpty(token))
                {
                    result["result"] = 1;//未指定用户
                    return;
                }
            }

            #endregion 外部分享文件夹浏览end

            string s_fid = (string)this.Context.Request.Form["fid"];

            int fid;
            if (!int.TryParse(s_fid, out fid)) return;

            UserInfo userInfo;
            WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(token, out userInfo, false);

            IEDoc2Folder topPersonalFolderInfo;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(userInfo.TopPersonalFolderId, out topPersonalFolderInfo);

            IEDoc2Folder folderInfo;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(fid, out folderInfo);

            if (topPersonalFolderInfo == null || folderInfo == null || (folderInfo.FolderPath != topPersonalFolderInfo.FolderPath && !folderInfo.FolderPath.StartsWith(topPersonalFolderInfo.FolderPath + "\\")))
            {
                result["result"] = 5;//没有权限
                return;
            }

            string argsXml = (string)this.Context.Request.Form["argsXml"];
            if (argsXml == null) argsXml = "";

            argsXml = WebUtility.UrlDecode(argsXml);

            IEDoc2Folder folder;
            Dictionary<string, object> thisFolder;
            IDocListInfo docListInfo;
            int errValue = WebsiteUtility.Instance.DocumentManagement.GetPersonFolderChildren(token, fid, argsXml, out folder, out thisFolder, out docListInfo);

            result["result"] = errValue;
            if (errValue != 0) return;

            if (thisFolder == null)
            {
                result["result"] = 5;//没有权限
            }

            result["folderName"] = folder.FolderName;
            result["folderId"] = fid;
            IDocListInfoNew docListInfo2 = new IDocListInfoNew();
            docListInfo2.InfoItems = docListInfo.InfoItems.Select(d => new DocInfoItemNew()
            {
                name = d.Name,
                width = d.Width.ToString()
            }).ToList();
            docListInfo2.FilesInfo = docListInfo.FilesInfo;
            docListInfo2.FoldersInfo = docListInfo.FoldersInfo;
            docListInfo2.Settings = docListInfo.Settings;
            result["docListInfo"] = docListInfo2;
            if (thisFolder != null)
            {
                result["thisFolder"] = thisFolder;
                if (folder.ParentFolderId == 2)
                {
                    thisFolder["name"] = WebsiteUtility.GetPersonalSpaceName();
                }
            }

            //加载团队文件夹信息（为了网页快速点击文件夹识别）
            if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString() + "\\"))
            {
                LoadFolderOfTeamInfo(docListInfo, token, code);
            }

            //外部分享文件夹浏览
            if (!string.IsNullOrEmpty(code))
            {
                docListInfo.FilesInfo.ForEach(fileInfo => fileInfo.Add("nowDownloadCount", WebsiteUtility.Instance.LogManagement.GetPublishFileDownloadCount(Convert.ToInt32(fileInfo["id"]), code)));
                docListInfo.FilesInfo.ForEach(fileInfo => fileInfo.Add("nowPreviewCount", WebsiteUtility.Instance.LogManagement.GetFilePublishPreviewCount(Convert.ToInt32(fileInfo["id"]), code)));
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
            }
        }

        protected void SetWriteToken(Dictionary<string, object> result)
        {
            WebsiteUtility.CurrentUserToken = (string)this.Context.Request.Form["token"];
            result["result"] = 0;
        }

        /// <summary>
        /// 获取自定义视图
        /// </summary>
        /// <param name="result"></param>
        protected void GetDissolvedTeamFolderChildren(Dictionary<string, object> result)
        {
            string code = (string)this.Context.Request.Form["code"];
            string token = WebsiteUtility.CurrentUserToken;
            if (!string.IsNullOrEmpty(code))
            {
                MelvoZa.Document.IEDoc2FilePublish publish2 = null;
                WebsiteUtility.Instance.DocumentManagement.GetFilePublishByCode(code, out publish2);
                if (publish2 != null && publish2.PublishAuthType == 2)
                {
                    //设置了密码
                    string hp = WebsiteUtility.CurrentPublishPwe(code);

                    if (MelvoZa.Common.Cryptography.MD5Encode(publish2.Publish_Password).ToLower() != hp)
                    {
                        result["result"] = 5;
                        return;
                    }
                }

                ImpersonationHelper.ImpersonatePublish(code, WebsiteUtility.UserHostAddress, out token);

                if (string.IsNullOrEmpty(token))
                {
                    result["result"] = 1;//未指定用户
                    return;
                }
            }

            string fIdStr = (string)this.Context.Request.Form["fId"];
            int fId;
            if (!int.TryParse(fIdStr, out fId)) return;
            string docViewIdStr = (string)this.Context.Request.Form["docViewId"];
            int docViewId;
            if (!int.TryParse(docViewIdStr, out docViewId)) return;

            string argsXml = (string)this.Context.Request.Form["argsXml"];
            if (argsXml == null) argsXml = "";

            argsXml = WebUtility.UrlDecode(argsXml);

            IEDoc2Folder folderInfo;
            Dictionary<string, object> thisFolder;
            List<DocViewInfo> docViewInfos;
            IDocListInfo docListInfo;
            int errValue = WebsiteUtility.Instance.DocumentManagement.GetDissolvedTeamFolderChildren(token, fId, docViewId, argsXml, out folderInfo, out thisFolder, out docViewInfos, out docListInfo);

            result["result"] = errValue;
            if (errValue != 0) return;
            result["docViewInfoList"] = docViewInfos;
            result["folderName"] = folderInfo.FolderName;
            result["folderId"] = fId;
            result["docListInfo"] = docListInfo;
            if (thisFolder != null)
            {
                result["thisFolder"] = thisFolder;
                if (folderInfo.FolderId == 1)
                {
                    thisFolder["name"] = WebsiteUtility.GetCompanyName();
                }
                else if (folderInfo.ParentFolderId == 2)
                {
                    thisFolder["name"] = WebsiteUtility.GetPersonalSpaceName();
                }
            }
            //加载团队文件夹信息（为了网页快速点击文件夹识别）
            if (folderInfo.FolderPath.StartsWith(_topTeamFolderId.ToString() + "\\"))
            {
                LoadFolderOfTeamInfo(docListInfo, token, code);
            }

            if (!string.IsNullOrEmpty(code))
            {
                docListInfo.FilesInfo.ForEach(fileInfo => fileInfo.Add("nowDownloadCount", WebsiteUtility.Instance.LogManagement.GetPublishFileDownloadCount(Convert.ToInt32(fileInfo["id"]), code)));
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
            }
        }


        private void LoadFolderOfTeamInfo(IDocListInfo docListInfo,string token, string code)
        {
            if (docListInfo != null)
            {
                if (docListInfo.FoldersInfo != null)
                {
                    foreach (Dictionary<string, object> folderInfo in docListInfo.FoldersInfo)
                    {
                        string[] paths = folderInfo["path"].ToString().Split('\\');
                        if (folderInfo["path"].ToString().StartsWith(_topTeamFolderId.ToString()))
                        {
                            //根据路径判断两种情况的文件夹，包括本团队文件夹，子文件夹
                            if (paths.Length == 2 || paths.Length == 3)
                            {
                                Team.TeamInfo teamInfo;
                                if (WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(paths[1]), out teamInfo) == 0 && teamInfo != null)
                                {
                                    if (paths.Length == 2)
                                    {
                                        folderInfo["name"] = teamInfo.TeamName;
                                        folderInfo["creatorId"] = teamInfo.TeamOwner;
                                        folderInfo["creatorName"] = teamInfo.TeamOwnerName;
                                        folderInfo["modifyTime"] = teamInfo.TeamModifyTime;
                                        folderInfo["remark"] = teamInfo.TeamRemark;
                                    }
                                    folderInfo.Add("teamId", teamInfo.TeamId);
                                    folderInfo.Add("teamName", teamInfo.TeamName);
                                    folderInfo.Add("teamOwner", teamInfo.TeamOwner);
                                    folderInfo.Add("teamStatus", teamInfo.TeamStatus);
                                    folderInfo.Add("teamCreateTime", teamInfo.TeamCreateTime);
                                    folderInfo.Add("teamModifyTime", teamInfo.TeamModifyTime);
                                    folderInfo.Add("teamRemark", teamInfo.TeamRemark);
                                }
                            }
                        }
                    }
                }
                if (docListInfo.FilesInfo != null)
                {
                    foreach (Dictionary<string, object> fileInfo in docListInfo.FilesInfo)
                    {
                        int fileType = -1;
                        int.TryParse(fileInfo["fileType"].ToString(), out fileType);
                        if (fileType == (int)DocumentObjectType.EDocFileShortCut)
                        {
                            Dictionary<string,object> shortcutInfo = fileInfo["shortcut"] as Dictionary<string, object>;
                            if (shortcutInfo != null)
                            {
                                int entryId = -1;
                                int entryType = (int)public_value.TDocumentObjectType.enObject_File;
                                int.TryParse(shortcutInfo["entryId"].ToString(), out entryId);
                                int.TryParse(shortcutInfo["entryType"].ToString(), out entryType);
                                if (entryType == (int)public_value.TDocumentObjectType.enObject_File)
                                {
                                    IEDoc2File entryFile = null;
                                    WebsiteUtility.Instance.DocumentManagement.GetFileById(entryId, out entryFile);
                                    if (entryFile != null && entryFile.FileId > 0)
                                    {

                                        shortcutInfo["isDelete"] = entryFile.IsDeleted;
                                    }
                                    else
                                    {
                                        shortcutInfo["isDelete"] = true;

                                    }

                                }
                                else
                                {
                                    IEDoc2Folder entryFolder = null;
                                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(entryId, out entryFolder);
                                    if (entryFolder != null)
                                    {

                                        shortcutInfo["isDelete"] = entryFolder.IsDeleted;

                                    }
                                    else
                                    {
                                        shortcutInfo["isDelete"] = true;

                                    }

                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取指定文件夹下的团队列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetTeamChildren(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;
            string fIdStr = PageHelper.GetRequestValue("fId");
            int fId;
            if (!int.TryParse(fIdStr, out fId)) return;

            string sortName = PageHelper.GetRequestValue("sortName");
            int pageSize;
            if (!int.TryParse(PageHelper.GetRequestValue("pageSize"), out pageSize)) pageSize = 30;
            int pageNum;
            if (!int.TryParse(PageHelper.GetRequestValue("pageNum"), out pageNum)) pageNum = 1;
            string desc = PageHelper.GetRequestValue("desc");
            bool sortDesc;
            if (!bool.TryParse(desc, out sortDesc)) sortDesc = true;
            bool needUserType;
            if (!bool.TryParse(PageHelper.GetRequestValue("needUserType"), out needUserType)) needUserType = false;

            int errValue;
            int total;
            List<Team.TeamInfo> teamList;
            errValue = WebsiteUtility.Instance.DocumentManagement.GetTeamChildren(token, fId, sortName, sortDesc, pageSize, pageNum, out total, out teamList);
            if (errValue != 0)
            {
                result["result"] = errValue;
                return;
            }

            List<Dictionary<string, object>> teams = new List<Dictionary<string, object>>();
            foreach (Team.TeamInfo teamInfo in teamList)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                int writeCount = 0;
                int readCount = 0;
                errValue = WebsiteUtility.Instance.DocumentManagement.GetTeamUserCount(token, teamInfo.TeamId, out writeCount, out readCount);
                if (errValue == 0 && teamInfo != null && teamInfo.TeamStatus == (int)Team.TeamStatusType.Normal)
                {

                    SaveTeamIconToSharedStorage(teamInfo);

                    item.Add("teamId", teamInfo.TeamId);
                    item.Add("teamName", teamInfo.TeamName);
                    item.Add("teamOwner", teamInfo.TeamOwner);
                    item.Add("teamIconTimestamp", teamInfo.TeamIconModifyTime?.Ticks.ToString());
                    //团队所有者名称
                    BasicInfo userBasicInfo = OrgServiceFactory.UserService.GetBasicInfo(teamInfo.TeamOwner);
                    if (userBasicInfo != null)
                    {
                        item.Add("teamOwnerName", userBasicInfo.Name);
                    }
                    item.Add("teamStatus", teamInfo.TeamStatus);
                    item.Add("teamCreateTime", teamInfo.TeamCreateTime);
                    item.Add("teamModifyTime", teamInfo.TeamModifyTime);
                    item.Add("teamRemark", teamInfo.TeamRemark);
                    item.Add("folderId", teamInfo.FolderId);
                    item.Add("isStick", teamInfo.isStick);
                    int teamUserCount = writeCount + readCount + 1;
                    item.Add("teamUserCount", teamUserCount);
                    if (needUserType)
                    {
                        Team.TeamUserInfo userInfo;
                        errValue = WebsiteUtility.Instance.TeamManagement.GetTeamUserInfo(token, teamInfo.FolderId, out userInfo);
                        if (errValue == 0)
                        {
                            item.Add("currentTeamUserType", userInfo.UserType);
                            item.Add("isCurrentTeamUserOutside", userInfo.UserType == (int)Team.TeamUserType.Outside);
                        }
                        else
                        {
                            item.Add("currentTeamUserType", "-1");
                            item.Add("isCurrentTeamUserOutside", "-1");
                        }
                    }
                    IEDoc2Folder folderInfo;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(teamInfo.FolderId, out folderInfo);
                    item.Add("createOperator", folderInfo.FolderCreateOperator);
                    item.Add("createOperatorName", folderInfo.FolderCreateOperatorName);
                    item.Add("maxFolderSize", folderInfo.FolderMaxFolderSize);
                    item.Add("foldersCount", folderInfo.FolderChildFoldersCount);
                    item.Add("filesCount", folderInfo.FolderChildFilesCount);
                    item.Add("permission", teamInfo.Permission);
                    item.Add("size", folderInfo.FolderSize);
                }
                teams.Add(item);
            }

            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["sortName"] = sortName;
            result["sortDesc"] = desc;
            result["result"] = 0;
            result["teamList"] = teams;
            result["totalCount"] = total;
        }

        /// <summary>
        /// 获取指定文件夹下的团队列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetNewTeamChildren(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;
            string fIdStr = PageHelper.GetRequestValue("fId");
            int fId;
            if (!int.TryParse(fIdStr, out fId)) return;

            string sortName = PageHelper.GetRequestValue("sortName");
            int pageSize;
            if (!int.TryParse(PageHelper.GetRequestValue("pageSize"), out pageSize)) pageSize = 30;
            int pageNum;
            if (!int.TryParse(PageHelper.GetRequestValue("pageNum"), out pageNum)) pageNum = 1;
            string desc = PageHelper.GetRequestValue("desc");
            bool sortDesc;
            if (!bool.TryParse(desc, out sortDesc)) sortDesc = true;
            bool needUserType;
            if (!bool.TryParse(PageHelper.GetRequestValue("needUserType"), out needUserType)) needUserType = false;

            int errValue;
            int total;
            List<Team.TeamInfo> teamList;
            errValue = WebsiteUtility.Instance.DocumentManagement.GetNewTeamChildren(token, fId, sortName, sortDesc, pageSize, pageNum, out total, out teamList);
            if (errValue != 0)
            {
                result["result"] = errValue;
                return;
            }

            List<Dictionary<string, object>> teams = new List<Dictionary<string, object>>();
            foreach (Team.TeamInfo teamInfo in teamList)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                SaveTeamIconToSharedStorage(teamInfo);

                item.Add("teamId", teamInfo.TeamId);
                item.Add("teamName", teamInfo.TeamName);
                item.Add("teamOwner", teamInfo.TeamOwner);
                item.Add("teamOwnerName", teamInfo.TeamOwnerName);
                item.Add("teamStatus", teamInfo.TeamStatus);
                item.Add("teamCreateTime", teamInfo.TeamCreateTime);
                item.Add("teamModifyTime", teamInfo.TeamModifyTime);
                item.Add("teamRemark", teamInfo.TeamRemark);
                item.Add("folderId", teamInfo.FolderId);
                item.Add("isStick", teamInfo.isStick);
                item.Add("createOperator", teamInfo.TeamCreateOPerator);
                item.Add("createOperatorName", teamInfo.TeamCreateOPeratorName);
                item.Add("teamIconTimestamp", teamInfo.TeamIconModifyTime?.Ticks.ToString());
                teams.Add(item);
            }

            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["sortName"] = sortName;
            result["sortDesc"] = desc;
            result["result"] = 0;
            result["teamList"] = teams;
            result["totalCount"] = total;
        }

        /// <summary>
        /// 获取当前用户的团队列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetMyTeamChildren(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;
            string fIdStr = PageHelper.GetRequestValue("fId");
            int fId;
            if (!int.TryParse(fIdStr, out fId)) return;

            string sortName = PageHelper.GetRequestValue("sortName");
            int pageSize;
            if (!int.TryParse(PageHelper.GetRequestValue("pageSize"), out pageSize)) pageSize = 30;
            int pageNum;
            if (!int.TryParse(PageHelper.GetRequestValue("pageNum"), out pageNum)) pageNum = 1;
            string desc = PageHelper.GetRequestValue("desc");
            bool sortDesc;
            if (!bool.TryParse(desc, out sortDesc)) sortDesc = true;
            bool needUserType;
            if (!bool.TryParse(PageHelper.GetRequestValue("needUserType"), out needUserType)) needUserType = false;

            int errValue;
            int total;
            List<Team.TeamInfo> teamList;
            errValue = WebsiteUtility.Instance.TeamManagement.GetTeamChildrenByUserId(token, sortName, sortDesc, pageSize, pageNum, out total, out teamList);
            if (errValue != 0)
            {
                result["result"] = errValue;
                return;
            }

            List<Dictionary<string, object>> teams = new List<Dictionary<string, object>>();
            foreach (Team.TeamInfo teamInfo in teamList)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item.Add("teamId", teamInfo.TeamId);
                item.Add("teamName", teamInfo.TeamName);
                item.Add("teamOwner", teamInfo.TeamOwner);
                item.Add("teamOwnerName", teamInfo.TeamOwnerName);
                item.Add("teamStatus", teamInfo.TeamStatus);
                item.Add("teamCreateTime", teamInfo.TeamCreateTime);
                item.Add("teamModifyTime", teamInfo.TeamModifyTime);
                item.Add("teamRemark", teamInfo.TeamRemark);
                item.Add("folderId", teamInfo.FolderId);
                item.Add("isStick", teamInfo.isStick);
                item.Add("createOperator", teamInfo.TeamCreateOPerator);
                item.Add("createOperatorName", teamInfo.TeamCreateOPeratorName);
                item.Add("teamIconTimestamp", teamInfo.TeamIconModifyTime?.Ticks.ToString());
                teams.Add(item);
            }

            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["sortName"] = sortName;
            result["sortDesc"] = desc;
            result["result"] = 0;
            result["teamList"] = teams;
            result["totalCount"] = total;
        }


        protected void GetTeamFolderInfoByTeamId(Dictionary<string, object> result)
        {
            string token = WebsiteUtility.CurrentUserToken;
            string teamIdStr = PageHelper.GetRequestValue("TeamId");
            int teamId;
            if (!int.TryParse(teamIdStr, out teamId)) return;

            int errValue;

            IEDoc2Folder folderInfo;
            errValue = WebsiteUtility.Instance.DocumentManagement.GetFolderById(teamId, out folderInfo);
            if (errValue != 0)
            {
                result["result"] = errValue;
                return;
            }

            int userId = WebsiteUtility._instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            Dictionary<string, object> item = new Dictionary<string, object>();
            int permission = docPermCalculator.CalculateFolderPerm(folderInfo.FolderId, folderInfo.FolderPath, folderInfo.FolderCreateOperator, userId);

            IFolderSizeChildCacheEntity IFolderSizeChildCacheEntity;
            bool doNotReCalculate = true;
            WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(folderInfo.FolderId, out IFolderSizeChildCacheEntity, doNotReCalculate);

            item.Add("maxFolderSize", folderInfo.FolderMaxFolderSize);
            item.Add("foldersCount", IFolderSizeChildCacheEntity.ChildFolderCurr);
            item.Add("filesCount", IFolderSizeChildCacheEntity.ChildFileCurr);
            item.Add("curFolderSize", IFolderSizeChildCacheEntity.FolderSize);       
            item.Add("permission", permission);
            item.Add("size", IFolderSizeChildCacheEntity.FolderSize);

            Team.TeamUserInfo userInfo;
            errValue = WebsiteUtility.Instance.TeamManagement.GetTeamUserInfo(token, teamId, out userInfo);
            if (errValue == 0)
            {
                
                item.Add("currentTeamUserType", userInfo.UserType);
                item.Add("isCurrentTeamUserOutside", userInfo.UserType == (int)Team.TeamUserType.Outside);
            }
            else
            {
                item.Add("currentTeamUserType", "-1");
                item.Add("isCurrentTeamUserOutside", "-1");
            }

            result["result"] = 0;
            result["folderInfo"] = item;
            
        }


        #region 外发
        private IDocPermCalculator docPermCalculator
        {
            get
            {
                return (WebsiteUtility.Instance != null) ? WebsiteUtility.Instance.PermModule.DocPermCalculator : null;
            }
        }
        #endregion
    }

}
