/*
 * Answers web requests for folder trees, team folders, folder and file permission templates,
 * permission entries and paged folder and file listings. Each handler reads request or form values
 * and resolves a token, then calls managers on WebsiteUtility.Instance and writes a status code
 * plus projected data into a caller-supplied result dictionary. The folder-tree helpers return the
 * manager's status code and add data only on success. Several listing handlers first read the
 * folder's security strategy and stop with a permission error when encrypted check-out is on, the
 * content-safe engine is SDC and the caller is not an SDC identity. The mobile listing fetches
 * each requested id one by one, then pages folders first and files after them in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.IO;
using MelvoZa.Document;
using MelvoZa.Team;
using MelvoZa.Common;
using MelvoZa.Dto;
using MelvoZa.Security;
using System.Web;
using MelvoZa.FileAgent;
using NPOI.HSSF.UserModel;
using MelvoZa.Package.Log;
using MelvoZa.Watermark;
using MelvoZa.Form;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.PermCtrl;
using MelvoZa.Form.Core;
using MelvoZa.Dto.Org;
using MelvoZa.Website.Model.MobileModels;
using MelvoZa.ICore;
using EDoc2Errors = MelvoZa.EDoc2ErrorCode;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        #region 辅助方法

        /// <summary>
        /// Fills result["folders"] with the direct children of nFolderId as small anonymous objects
        /// (id, name, path, perm, folderType). Folder type 2 ignores nFolderId and asks for the top
        /// public children. Type 4 uses the top-personal call only when nFolderId is the user's own
        /// top personal folder. Any other type uses the plain child list. On failure the dictionary
        /// is left untouched and the error code is returned.
        /// </summary>
        private static int LoadFolderChildren(Dictionary<string, object> result, int nFolderType, string token, int nFolderId)
        {
            int nRet = (int)EDoc2Errors.SUCCESS;
            List<EDoc2FolderInfoLeft> folders;

            if (nFolderType == 2)
            {
                nRet = WebsiteUtility.Instance.DocumentManagement.GetTopPublicChildFolderList(token, out folders);
            }
            else if (nFolderType == 4)
            {
                int nPersonalFolderId;
                // The status of this lookup is not checked; only the id is compared below.
                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(token, out nPersonalFolderId);

                if (nFolderId == nPersonalFolderId)
                {
                    nRet = WebsiteUtility.Instance.DocumentManagement.GetTopPersonalChildFolderList(token, out folders);
                }
                else
                {
                    nRet = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(token, nFolderId, out folders);
                }
            }
            else
            {
                nRet = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(token, nFolderId, out folders);
            }

            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                result["folders"] = folders.Select(x => new { id = x.Id, name = x.Name, path = x.Path, perm = x.Permission, folderType = x.FolderType });
            }

            return nRet;
        }

        /// <summary>
        /// Paged variant used by the folder tree: returns one page of children of nFolderId and
        /// adds pageSize, totalCount and, when needed, a separately loaded subFolder entry. For
        /// folder type 2 the caller's id is replaced by the top public folder id, so the tree
        /// always pages the public root.
        /// </summary>
        private static int LoadFolderChildren(Dictionary<string, object> result, int nFolderType, string token, int nFolderId, int subFolderId, int pageNum, int pageSize)
        {

            if (nFolderType == 2)
            {
                nFolderId = WebsiteUtility.Instance.TopPublicFolderId;
            }

            List<EDoc2FolderInfoLeft> folders;
            // The "noCalcPerm" form value, default false, is passed straight through as the
            // permission flag of the paged call.
            bool getPermission = PageHelper.GetFormValue("noCalcPerm", false);
            int totalCount;
            int nRet = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(token, nFolderId, pageNum, pageSize, out folders, out totalCount, getPermission);

            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                //目录树有指定子目录,写入子目录到文件夹树,加载子目录
                if (subFolderId > 0 && folders.FirstOrDefault(f => f.Id == subFolderId) == null)
                {
                    EDoc2FolderInfo iedoc2folder;
                    if (WebsiteUtility.Instance.DocumentManagement.GetFolderByIdForLeft(token, subFolderId, out iedoc2folder) == (int)EDoc2Errors.SUCCESS && iedoc2folder != null)
                    {
                        result["subFolder"] = new { id = iedoc2folder.Id, name = iedoc2folder.Name, path = iedoc2folder.Path, perm = iedoc2folder.Permission, folderType = iedoc2folder.FolderType };
                    }
                }
                // These keys are written only on success, so a caller must check the returned code
                // before reading them.
                result["pageSize"] = pageSize;
                result["totalCount"] = totalCount;
                result["folders"] = folders.Select(x => new { id = x.Id, name = x.Name, path = x.Path, perm = x.Permission, folderType = x.FolderType });
            }

            return nRet;
        }

        /// <summary>
        /// Same branching as the id-based overload, but it takes the folder object and uses its Id.
        /// thisFolder must not be null: every branch other than type 2 reads thisFolder.Id.
        /// </summary>
        private static int LoadFolderChildren(Dictionary<string, object> result, int nFolderType, string token, EDoc2FolderInfo thisFolder)
        {
            int nRet = (int)EDoc2Errors.SUCCESS;
            List<EDoc2FolderInfoLeft> folders;

            if (nFolderType == 2)
            {
                nRet = WebsiteUtility.Instance.DocumentManagement.GetTopPublicChildFolderList(token, out folders);
            }
            else if (nFolderType == 4)
            {
                int nPersonalFolderId;
                WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(token, out nPersonalFolderId);

                // For type 4 the top personal folder gets its own child call; any deeper personal
                // folder goes through the generic child list.
                if (thisFolder.Id == nPersonalFolderId)
                {
                    nRet = WebsiteUtility.Instance.DocumentManagement.GetTopPersonalChildFolderList(token, out folders);
                }
                else
                {
                    nRet = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(token, thisFolder.Id, out folders);
                }
            }
            else
            {
                nRet = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(token, thisFolder.Id, out folders);
            }

            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                result["folders"] = folders.Select(x => new { id = x.Id, name = x.Name, path = x.Path, perm = x.Permission, folderType = x.FolderType });
            }

            return nRet;
        }
        /// <summary>
        /// Lists the child folders of a team folder, writing each team's icon to shared storage
        /// first and then building a full dictionary per folder through GetFolderDict. Icons are
        /// saved only for folders whose team lookup succeeds, returns a team and whose team status
        /// is Normal. Folders with other statuses are still listed.
        /// </summary>
        private int LoadTeamChildren(Dictionary<string, object> result, string token, int nFolderId)
        {
            List<EDoc2FolderInfo> folders;
            int nRet = WebsiteUtility.Instance.TeamManagement.GetChildFolderList(token, nFolderId, out folders);

            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                //生成所有子目录的缩略图
                foreach (EDoc2FolderInfo folder in folders)
                {
                    TeamInfo team;
                    // nRet is reused here, so the value of nRet after this loop depends on the
                    // team lookups, not on the child-list call.
                    nRet = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(folder.Id, out team);
                    if (nRet == (int)EDoc2Errors.SUCCESS && team != null)
                    {
                        //输出的是文件夹关联图标
                        if (team.TeamStatus == (int)TeamStatusType.Normal)
                        {
                            SaveTeamIconToSharedStorage(team);
                        }
                    }
                }

                // The second pass builds the output in the same order as the manager returned the
                // folders.
                List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();

                foreach (EDoc2FolderInfo folder in folders)
                {
                    dicList.Add(GetFolderDict(folder, token));
                }


                result["folders"] = dicList;
            }

            return nRet;
        }

        /// <summary>
        /// Builds a full property dictionary for one folder. For a null folder or an id of 0 or
        /// less it returns an empty dictionary, not null, so callers cannot use null to detect a
        /// bad folder.
        /// </summary>
        protected Dictionary<string, object> NewGetFolderDict(EDoc2FolderInfo folder, string token)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();

            if (folder != null && folder.Id > 0)
            {
                // FolderType 1 maps to type 1; every other folder type, including 0, maps to 4.
                dic["type"] = folder.FolderType == 1 ? 1 : 4;
                dic["id"] = folder.Id;

                // Folder id 1 and any folder whose parent id is 2 get localized resource names
                // instead of their stored names; the id check wins when both would match.
                if (folder.Id == 1)
                    dic["name"] = SR.GetString("docFuncCompany");
                else if (folder.ParentFolderId == 2)
                    dic["name"] = SR.GetString("docFuncPersonal");
                else
                    dic["name"] = folder.Name;

                dic["size"] = folder.Size;
                dic["alertSize"] = folder.AlertSize;
                dic["forbiddenFileExtensions"] = folder.ForbiddenFileExtensions;
                dic["maxFolderSize"] = folder.MaxFolderSize;
                dic["maxFileSize"] = folder.MaxFileSize;
                dic["createTime"] = folder.CreateTime;
                dic["creatorId"] = folder.CreatorId;
                dic["creatorName"] = folder.CreatorName;
                dic["editorId"] = folder.EditorId;
                dic["editorName"] = folder.EditorName;
                dic["code"] = folder.Code;
                dic["state"] = folder.State;
                dic["modifyTime"] = folder.ModifyTime;
                dic["securityLevel"] = folder.SecurityLevel;
                dic["childFolderCount"] = folder.ChildFolderCount;
                dic["childFileCount"] = folder.ChildFileCount;
                dic["path"] = folder.Path;
                dic["folderType"] = folder.FolderType;
                dic["needDownloadDesc"] = folder.NeedDownloadDesc;
                dic["parentFolderId"] = folder.ParentFolderId;
                dic["remark"] = folder.Remark;
                dic["permission"] = folder.Permission;
                dic["uploadType"] = folder.UploadType;
                dic["isfavorite"] = folder.isfavorite;
            }

            return dic;
        }

        /// <summary>
        /// Despite the name, the message is logged at Info level.
        /// </summary>
        public static void WriteError(string message)
        {
            LogManager.Info(message);
        }
        #endregion
        /// <summary>
        /// Converts document permission entries into dictionaries appended to list, one per entry
        /// in input order. A null entries list adds nothing. The default LoadType of -3 filters
        /// nothing; only 128 triggers the skip below.
        /// </summary>
        private void AddFolderPermissionEntriesToDictionaryList(List<IDocPermissionEntry> entries, List<Dictionary<string, object>> list, int LoadType = -3)
        {
            if (entries == null)
            {
                return;
            }

            foreach (IDocPermissionEntry entry in entries)
            {
                // With LoadType 128 an entry whose member id is 2 and member type is 1 is left out
                // of the output.
                if (LoadType == 128 && entry.MemberId == 2 && entry.MemberType == 1)
                {
                    continue;
                }

                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["entryId"] = entry.EntryId;
                dict["memberType"] = entry.MemberType;
                dict["memberId"] = entry.MemberId;
                //当权限条目含有用户时，拼接显示用户登录账号
                if (entry.MemberType == (int)MemberType.User)
                {
                    // User entries show "Name (account)", for example "Ann (ann01)"; if the
                    // basic-info lookup returns null, only the entry name is shown.
                    BasicInfo account = OrgServiceFactory.UserService.GetBasicInfo(entry.MemberId);
                    if (account != null)
                    {
                        dict["memberName"] = entry.MemberName + " (" + account.Account + ")";
                    }
                    else
                    {
                        dict["memberName"] = entry.MemberName;
                    }

                }
                else
                {
                    dict["memberName"] = entry.MemberName;

                }
                //增加父权限条目显示
                int parentId = 0;
                string parentName = "";
                if (entry.MemberType == (int)MemberType.Department)
                {
                    //获取上级部门id
                    DepartmentInfo depinfo = OrgServiceFactory.DepartmentService.GetParentDepartmentByIdentityId(entry.MemberId);
                    if (depinfo != null)
                    {
                        parentId = depinfo.IdentityId;
                        parentName = depinfo.Name;
                    }
                }
                else if (entry.MemberType == (int)MemberType.Position)
                {
                    //获取上级岗位id
                    PositionInfo psintInfo = OrgServiceFactory.PositionService.GetParentPositionByIdentityId(entry.MemberId);
                    if (psintInfo != null)
                    {
                        parentId = psintInfo.IdentityId;
                        parentName = psintInfo.Name;
                    }
                }
                dict["parentId"] = parentId;
                dict["parentName"] = parentName;

                dict["perm"] = entry.Permission;
                dict["origPerm"] = entry.OriginalPermission;
                dict["permFolders"] = entry.PermFolders;
                dict["origPermFolders"] = entry.OriginalPermFolders;
                dict["permFiles"] = entry.PermFiles;
                dict["origPermFiles"] = entry.OriginalPermFiles;
                dict["permFileVers"] = entry.PermFileVers;
                dict["origPermFileVers"] = entry.OriginalPermFileVers;
                dict["permFileAttachs"] = entry.PermFileAttachs;
                dict["origPermFileAttachs"] = entry.OriginalPermFileAttachs;
                dict["permCateId"] = entry.PermCateId;
                dict["origPermCateId"] = entry.OriginalPermCateId;
                dict["state"] = (int)entry.State;
                var startTime = entry.StartTime;
                // Dates that mean "not set" go out as null: DateTime.MinValue itself, or any time
                // on the last representable day. The max check compares .Date, so 9999-12-31 23:59
                // also counts, while the min check needs an exact match with midnight of the first
                // day. The same rule is repeated for the original start time and for both expiry
                // times.
                if (startTime == DateTime.MinValue.Date || startTime.Date == DateTime.MaxValue.Date)
                {
                    dict["startTime"] = null;
                }
                else
                {
                    dict["startTime"] = startTime;
                }
                DateTime origStartTime = entry.OriginalStartTime;
                if (origStartTime == DateTime.MinValue.Date || origStartTime.Date == DateTime.MaxValue.Date)
                {
                    dict["origStartTime"] = null;
                }
                else
                {
                    dict["origStartTime"] = origStartTime;
                }
                var expiredTime = entry.ExpiredTime;
                if (expiredTime == DateTime.MinValue.Date || expiredTime.Date == DateTime.MaxValue.Date)
                {
                    dict["expiredTime"] = null;
                }
                else
                {
                    dict["expiredTime"] = expiredTime;
                }
                DateTime origExpiredTime = entry.OriginalExpiredTime;
                if (origExpiredTime == DateTime.MinValue.Date || origExpiredTime.Date == DateTime.MaxValue.Date)
                {
                    dict["origExpiredTime"] = null;
                }
                else
                {
                    dict["origExpiredTime"] = origExpiredTime;
                }

                list.Add(dict);
            }
        }

        #region 获取文件列表
        protected void LoadEdoc2FileChildren(Dictionary<string, object> result)
        {}

        /// <summary>
        /// Reads "folderId" from the form and returns the folder's permission template id. The
        /// template is read only if the folder loads. result["result"] holds the last status
        /// reached, either from the folder lookup or from the template lookup.
        /// </summary>
        protected void GetFolderTemplateById(Dictionary<string, object> result)
        {
            int nRet = 0;
            // Convert.ToInt32 throws FormatException on a non-numeric form value.
            int fId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
            IEDoc2Folder folder = null;
            nRet = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), fId, out folder);
            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                // -1 is the starting value handed to the manager by ref; it is written to the
                // result only when the template call succeeds.
                int templateId = -1;
                nRet = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderPermissionTemplate(GetTokenByCondition(), fId, ref templateId);
                if (nRet == (int)EDoc2Errors.SUCCESS)
                {
                    result["templateId"] = templateId;
                }
            }
            result["result"] = nRet;
            // The folder ids are added whenever the folder object is non-null, even if the
            // template lookup failed.
            if (folder != null)
            {
                result["folderId"] = folder.FolderId;
                result["parentFolderId"] = folder.ParentFolderId;
            }
        }

        /// <summary>
        /// File counterpart of GetFolderTemplateById: loads the file to confirm access with the
        /// current token, then reads the template by file id alone. Unlike the folder version it
        /// writes no file ids back.
        /// </summary>
        protected void GetFileTemplateById(Dictionary<string, object> result)
        {
            int nRet = 0;
            int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            nRet = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                int templateId = -1;
                nRet = WebsiteUtility.Instance.EDoc2FileManagement.GetFilePermissionTemplate(fileId, ref templateId);
                if (nRet == (int)EDoc2Errors.SUCCESS)
                {
                    result["templateId"] = templateId;
                }

            }
            result["result"] = nRet;
        }

        /// <summary>
        /// Lists the children of one folder through the document manager's XML-argument call and
        /// copies the list's parts to separate result keys. The strategy check uses
        /// GetTokenByCondition, while the listing itself uses the "token" request value.
        /// </summary>
        protected void GetFolderAndFilesList(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            //目录id
            string sFolderId = PageHelper.GetRequestValue("folderIds");
            //页码
            string uPageNum = PageHelper.GetRequestValue("pageNum");
            string uPageSize = PageHelper.GetRequestValue("pageSize");
            //排序字段名
            string sortBy = PageHelper.GetRequestValue("sortBy");
            //是否降序
            string sortDesc = PageHelper.GetRequestValue("sortDesc");
            //参数int类型转换
            int nFolderId;
            //默认第一页
            int nPageNum;
            int nPageSize;
            // An unparsable or missing folder id falls back to folder 1 and the page number to 1.
            // pageSize defaults to 0, but only PageNum, sort field and sort direction go into the
            // argument XML below.
            if (!int.TryParse(sFolderId, out nFolderId))
            {
                nFolderId = 1;
            }
            if (!int.TryParse(uPageNum, out nPageNum))
            {
                nPageNum = 1;
            }
            if (!int.TryParse(uPageSize, out nPageSize))
            {
                nPageSize = 0;
            }
            FolderSecurityStrategy pFolderStrategy;
            // 先判断目录是否启用了加密签出
            int nRet = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(GetTokenByCondition(), nFolderId, out pFolderStrategy);
            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                // 如果目录启用加密签出并且当前容器是SDC,需要再判断当前用户是否是SDC,如果不是则不让打开
                if (pFolderStrategy.Enabled && WebsiteUtility.InstanceConfig.ContentSafeEngine == "SDC" &&
                    !WebsiteUtility.IsSDCIndetity)
                {
                    result["result"] = (int)(EDoc2Errors.MELVOZA_SECURITY_NO_SECURITY_E_PERMISSION);
                    return;
                }
                IDocListInfo idocList;
                // 进行查找
                nRet = WebsiteUtility.Instance.DocumentManagement.GetFolderChildren(
                    token, nFolderId, 0, string.Format("<GetListArgs><PageNum>{0}</PageNum><SortInfoName>{1}</SortInfoName><SortDesc>{2}</SortDesc></GetListArgs>", nPageNum, System.Security.SecurityElement.Escape(sortBy), System.Security.SecurityElement.Escape(sortDesc)),
                    out idocList, false);
                // A success code with a null list returns result 0 and no data keys.
                if (nRet == (int)EDoc2Errors.SUCCESS && idocList != null)
                {
                    result["fileInfo"] = idocList.FilesInfo;
                    result["folderInfo"] = idocList.FoldersInfo;
                    result["archiveStrategy"] = idocList.ArchiveStrategy;
                    result["ciphertextOutwardPolicy"] = idocList.CiphertextOutwardPolicy;
                    result["enabledOutSend"] = idocList.EnabledOutSend;
                    result["infoItems"] = idocList.InfoItems;
                    result["isArchive"] = idocList.IsArchive;
                    result["mustOnline"] = idocList.MustOnline;
                    result["processStrategy"] = idocList.ProcessStrategy;
                    result["securityEnable"] = idocList.SecurityEnable;
                    result["settings"] = idocList.Settings;
                }
            }
            result["result"] = nRet;
        }

        /// <summary>
        /// 获取文件夹下文件接口，返回数据结构为定制接口
        /// </summary>
        /// <param name="result"></param>
        protected void GetFolderAndFilesMobile(Dictionary<string, object> result)
        {
            //token
            string token = PageHelper.GetRequestValue("token");

            //目录Ids（以，逗号分隔）
            List<int> FolderIds = new List<int>();
            // Ids are comma-separated; Convert.ToInt32 throws on any non-numeric piece, so "3,,5"
            // fails on the empty middle piece. No exception is caught in this method.
            string FolderIdsStr = PageHelper.GetRequestValue("FolderIds");
            if (!string.IsNullOrEmpty(FolderIdsStr))
            {
                string[] folderIdArray = FolderIdsStr.Split(new char[] { ',' });
                FolderIds.AddRange(folderIdArray.Select(folderIdStr => Convert.ToInt32(folderIdStr)));
            }

            //文件Ids（以，逗号分隔）
            string FileIdsStr = PageHelper.GetRequestValue("FileIds");
            List<int> FileIds = new List<int>();
            if (!string.IsNullOrEmpty(FileIdsStr))
            {
                string[] fileIdsArray = FileIdsStr.Split(new char[] { ',' });
                FileIds.AddRange(fileIdsArray.Select(fileIdStr => Convert.ToInt32(fileIdStr)));
            }

            //视图id
            int DocViewId = Convert.ToInt32(PageHelper.GetRequestValue("DocViewId")); ;
            //当前页码
            int PageNum = Convert.ToInt32(PageHelper.GetRequestValue("PageNum"));
            //每页索引
            int PageSize = Convert.ToInt32(PageHelper.GetRequestValue("PageSize"));
            //排序字段名称
            string SortBy = PageHelper.GetRequestValue("SortBy");
            //是否降序
            bool SortDesc = Convert.ToBoolean(PageHelper.GetRequestValue("SortDesc"));

            DocumentInfoListResult DocumentListInfo = null;

            // Whatever GetFolderAndFiles returns is passed through as-is; on an exception inside
            // it, data is null and result is 1.
            int nResult = GetFolderAndFiles(token, FolderIds.ToArray(), FileIds.ToArray(), DocViewId, PageNum, PageSize, SortBy, SortDesc, out DocumentListInfo);

            result["result"] = nResult;
            result["data"] = DocumentListInfo;

        }
        /// <summary>
        /// 获取指定目录Id与文件Ids下的所有目录与文件的方法
        /// </summary>
        /// <param name="token">当前用户token</param>
        /// <param name="folderIds">查询的目录Ids</param>
        /// <param name="fileIds">查询的文件List</param>
        /// <param name="docViewId">视图Id</param>
        /// <param name="pageNo">当前页码</param>
        /// <param name="pageSize">每页索引</param>
        /// <param name="sortBy">排序字段名称</param>
        /// <param name="sortDesc">是否降序</param>
        /// <param name="docListInfo">回传的文件与目录信息实体</param>
        /// <returns></returns>
        private int GetFolderAndFiles(string token, int[] folderIds, int[] fileIds, int docViewId, int pageNo, int pageSize, string sortBy, bool sortDesc, out DocumentInfoListResult docListInfo)
        {
            // Loads each requested file and folder by id, then builds one page in memory with
            // folders first and files after them. Ids of 0 are skipped. Ids that fail to load or
            // return null are dropped without notice. retCode keeps the status of the last lookup
            // made, so it is 0 when both arrays are empty.
            try
            {
                int retCode = 0;
                //获取文件列表
                List<IEDoc2File> fileList = new List<IEDoc2File>();
                List<IEDoc2Folder> folderList = new List<IEDoc2Folder>();
                for (int i = 0; i < fileIds.Length; i++)
                {
                    if (fileIds[i] != 0)
                    {
                        IEDoc2File resFile;
                        retCode = WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileIds[i], out resFile);
                        if (retCode == (int)EDoc2Errors.SUCCESS && resFile != null)
                        {
                            fileList.Add(resFile);
                        }
                    }
                }
                for (int i = 0; i < folderIds.Length; i++)
                {
                    if (folderIds[i] != 0)
                    {
                        IEDoc2Folder resFolder;
                        retCode = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folderIds[i], out resFolder);
                        if (retCode == (int)EDoc2Errors.SUCCESS && resFolder != null)
                        {
                            folderList.Add(resFolder);
                        }
                    }
                }
                #region 赋值
                docListInfo = new DocumentInfoListResult();
                docListInfo.DocumentList = new DocumentModel();
                docListInfo.DocumentList.IsArchive = false;
                docListInfo.DocumentList.InfoItems = new List<DocInfoItemModel>();
                docListInfo.DocumentList.MustOnline = false;
                docListInfo.DocumentList.SecurityEnable = false;
                //分页 定义跨页索引
                int PageCross = 0;
                //文件夹列表分页
                docListInfo.DocumentList.FoldersInfo = new List<FolderModel>();
                //如果folderlist数量充足当前页的pageSize
                if (folderList.Count >= pageNo * pageSize)
                {
                    // GetRange throws when pageNo is 0 or negative with a positive pageSize; the
                    // catch below then turns that into a null result and code 1.
                    foreach (IEDoc2Folder folder in folderList.GetRange((pageNo - 1) * pageSize, pageSize))
                    {
                        docListInfo.DocumentList.FoldersInfo.Add(MobileCommon.ParseFolder(folder, token));
                    }
                    // With pageSize 0 this branch always runs with an empty range, and PageCross 0
                    // means no files are ever returned.
                    PageCross = 0;
                }//当folderlist跨过当前页码的的情况
                else if (folderList.Count > (pageNo - 1) * pageSize && folderList.Count < (pageNo) * pageSize)
                {
                    //这里总共返回 目录属性数量
                    List<IEDoc2Folder> lastFolderList = folderList.GetRange((pageNo - 1) * pageSize, folderList.Count - (pageNo - 1) * pageSize);
                    foreach (IEDoc2Folder folder in lastFolderList)
                    {
                        docListInfo.DocumentList.FoldersInfo.Add(MobileCommon.ParseFolder(folder, token));
                    }
                    PageCross = pageSize - lastFolderList.Count;
                }//当目录数可以填满页码的时候，跨页索引则为全部索引
                else
                {
                    // Reached when this page starts at or after the last folder, for example 10
                    // folders on page 2 of size 10. The whole page is then given to files.
                    PageCross = pageSize;
                }

                //文件列表
                docListInfo.DocumentList.FilesInfo = new List<FileModel>();
                //当跨页索引大于0的情况下，目录数量已经无法填满当前页码了,所以就算有文件记录，也为边缘记录了
                if (PageCross > 0)
                {
                    // fileStart skips the files already shown on earlier pages. In the 15-folder
                    // example above it is max(0, 10 - 15) = 0; on page 3 it is 20 - 15 = 5, so
                    // files 5 to 14 fill the page.
                    int fileStart = Math.Max(0, (pageNo - 1) * pageSize - folderList.Count);
                    //当文件数目填满当前页
                    if (fileList.Count >= fileStart + PageCross)
                    {
                        foreach (IEDoc2File file in fileList.GetRange(fileStart, PageCross))
                        {
                            docListInfo.DocumentList.FilesInfo.Add(MobileCommon.ParseFile(file, token));
                        }
                    }//当文件只能填充当前页码的部分
                    else if (fileList.Count > fileStart && fileList.Count < fileStart + PageCross)
                    {
                        //这里返回总共返回文件属性数量
                        List<IEDoc2File> lastFileList = fileList.GetRange(fileStart, fileList.Count - fileStart);
                        foreach (IEDoc2File file in lastFileList)
                        {
                            docListInfo.DocumentList.FilesInfo.Add(MobileCommon.ParseFile(file, token));
                        }
                    }
                }

                #region Settings部分
                //设置设置
                //视图Id //当前页码//当前页索引//总目录文件数//视图模式
                docListInfo.DocumentList.Settings = new DocListSettingsModel()
                {
                    DocViewId = 0,
                    PageNum = pageNo,
                    PageSize = pageSize,
                    TotalCount = folderList.Count + fileList.Count,
                    ViewMode = ""
                };
                #endregion

                //升序或降序
                if (sortDesc)
                {
                    docListInfo.DocumentList.FilesInfo.Reverse();
                    docListInfo.DocumentList.FoldersInfo.Reverse();
                }
                #endregion
                // The same code goes into the result object and the return value.
                docListInfo.Code = retCode;
                return retCode;
            }
            catch (Exception)
            {
            }

            // Reached only from the empty catch: any exception leaves docListInfo null and returns
            // 1.
            docListInfo = null;
            return 1;
        }

        /// <summary>
        /// Returns one page of files directly under folder "fId", each reduced by
        /// GetFileDictSimple. A missing or non-numeric fId returns without setting
        /// result["result"]. pageNum defaults to 1 and pageSize to 0.
        /// </summary>
        protected void GetPagedChildFileList(Dictionary<string, object> result)
        {
            int folderId;
            if (!int.TryParse((string)Context.Request.Form["fId"], out folderId))
                return;

            int pageNum;
            if (!int.TryParse((string)Context.Request.Form["pageNum"], out pageNum))
                pageNum = 1;

            int pageSize;
            if (!int.TryParse((string)Context.Request.Form["pageSize"], out pageSize))
                pageSize = 0;
            FolderSecurityStrategy pFolderStrategy;

            // 判断目录是否启用加密签出
            int nRet = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(GetTokenByCondition(), folderId, out pFolderStrategy);
            // The strategy is read without checking the returned code. When encryption is on, the
            // engine is SDC and the caller is not an SDC identity, the request stops with the
            // permission error code.
            if (pFolderStrategy.Enabled && WebsiteUtility.InstanceConfig.ContentSafeEngine == "SDC" && !WebsiteUtility.IsSDCIndetity)
            {
                result["result"] = (int)(EDoc2Errors.MELVOZA_SECURITY_NO_SECURITY_E_PERMISSION);
                return;
            }
            int totalCount;
            int pageCount;
            List<IEDoc2File> files;
            nRet = WebsiteUtility.Instance.DocumentManagement.GetPagedChildFileList(
                GetTokenByCondition(), folderId, pageSize, pageNum, out pageCount, out totalCount, out files);
            // Any non-zero manager code is returned alone, with no file or paging keys.
            if (nRet != 0)
            {
                result["result"] = nRet;
                return;
            }

            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            // A null file list from the manager still produces an empty "files" array.
            if (files != null)
            {
                foreach (IEDoc2File file in files)
                {
                    fileList.Add(GetFileDictSimple(file));
                }
            }

            result["result"] = nRet;
            result["files"] = fileList;
            result["pageNum"] = pageNum;
            // The "pageSize" key carries the pageCount value the manager returned, not the
            // requested page size.
            result["pageSize"] = pageCount;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// Same flow as GetPagedChildFileList, but each file is reduced by
        /// GetFileDictThumbnailSimple, so entries include a thumbnail path.
        /// </summary>
        protected void GetPagedChildFileAndThumbnailList(Dictionary<string, object> result)
        {
            int folderId;
            if (!int.TryParse((string)Context.Request.Form["fId"], out folderId))
                return;

            int pageNum;
            if (!int.TryParse((string)Context.Request.Form["pageNum"], out pageNum))
                pageNum = 1;

            int pageSize;
            if (!int.TryParse((string)Context.Request.Form["pageSize"], out pageSize))
                pageSize = 0;
            FolderSecurityStrategy pFolderStrategy;
            // 判断目录是否启用加密签出
            int nRet = WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(GetTokenByCondition(), folderId, out pFolderStrategy);
            if (pFolderStrategy.Enabled && WebsiteUtility.InstanceConfig.ContentSafeEngine == "SDC" && !WebsiteUtility.IsSDCIndetity)
            {
                result["result"] = (int)(EDoc2Errors.MELVOZA_SECURITY_NO_SECURITY_E_PERMISSION);
                return;
            }
            int totalCount;
            int pageCount;
            List<IEDoc2File> files;
            nRet = WebsiteUtility.Instance.DocumentManagement.GetPagedChildFileList(
                GetTokenByCondition(), folderId, pageSize, pageNum, out pageCount, out totalCount, out files);
            if (nRet != 0)
            {
                result["result"] = nRet;
                return;
            }

            List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
            if (files != null)
            {
                foreach (IEDoc2File file in files)
                {
                    // A file with id below 1 adds a null entry to the list, because the helper
                    // returns null for it.
                    fileList.Add(GetFileDictThumbnailSimple(file));
                }
            }

            result["result"] = nRet;
            result["files"] = fileList;
            result["pageNum"] = pageNum;
            result["pageSize"] = pageCount;
            result["totalCount"] = totalCount;
        }
        /// <summary>
        /// Minimal file entry for thumbnail grids: type 2, id, name, size and a thumbnail path
        /// built from the file id. The result is null for a null file or an id below 1.
        /// </summary>
        protected Dictionary<string, object> GetFileDictThumbnailSimple(IEDoc2File file)
        {
            if (file == null || file.FileId < 1)
                return null;
            Dictionary<string, object> dic = new Dictionary<string, object>();

            dic = new Dictionary<string, object>();
            dic["type"] = 2;
            dic["id"] = file.FileId;
            dic["name"] = file.FileName;
            // A current version id of 0 makes it report the last size; otherwise it reports the
            // current version's size.
            if (file.FileCurVerId == 0)
                dic["size"] = file.FileLastSize;
            else
                dic["size"] = file.FileCurSize;

            // The path is only composed here, for example file 42 gives
            // "/Thumbnails/default/42.jpg"; nothing is checked on disk.
            dic["fileThumbnail"] = string.Format("/Thumbnails/default/{0}.jpg", file.FileId);

            return dic;
        }

        /// <summary>
        /// Returns a page of file dictionaries under folder "fId", with paging totals from the
        /// folder manager. A non-empty "code" form value makes it act as an impersonated publish
        /// user. "loadType", "fId" and "pageNum" are required: if any fails to parse, the method
        /// returns without a result code. "sortDesc" goes through bool.Parse, which throws when the
        /// value is missing or not "true"/"false".
        /// </summary>
        protected void LoadPagedChildren(Dictionary<string, object> result)
        {
            string token = string.Empty;
            string publishToken = (string)Context.Request.Form["code"];

            int loadType;
            if (!int.TryParse((string)Context.Request.Form["loadType"], out loadType))
                return;

            if (!string.IsNullOrEmpty(publishToken))
            {
                // If impersonation yields no token, the request ends with result 1 before any
                // folder access.
                ImpersonationHelper.ImpersonatePublish(publishToken, WebsiteUtility.UserHostAddress, out token);
                if (string.IsNullOrEmpty(token))
                {
                    result["result"] = 1;
                    return;
                }
            }
            else
            {
                token = GetTokenByCondition();
            }

            int fId;
            if (!int.TryParse((string)Context.Request.Form["fId"], out fId))
                return;

            int pageNum;
            if (!int.TryParse((string)Context.Request.Form["pageNum"], out pageNum))
                return;

            string pageSizeString = (string)Context.Request.Form["pageSize"];
            string sortField = (string)Context.Request.Form["sortField"];
            bool sortDesc = bool.Parse(Context.Request.Form["sortDesc"].ToString());

            int pageSize;
            if (!int.TryParse(pageSizeString, out pageSize))
                pageSize = 0;

            IEDoc2Folder folder;
            int nRet = WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, fId, out folder);
            if (nRet == (int)EDoc2Errors.SUCCESS)
            {
                int pageCount = 0;
                int totalCount = 0;
                int newPageSize = 0;
                List<IEDoc2Folder> orgChildFolders = new List<IEDoc2Folder>();
                List<IEDoc2File> orgChildFiles = new List<IEDoc2File>();

                int _loadType = 0;

                #region [ 加载类型 ]
                // The checks run in order, so a value with only the folder bit gives OnlyFolder,
                // only the file bit gives OnlyFile, and both bits give Both. With neither bit set,
                // _loadType stays 0.
                if ((loadType & (int)LoadType.OnlyFolder) > 0)
                {
                    _loadType = (int)ChildType.OnlyFolder;
                }
                if ((loadType & (int)LoadType.OnlyFile) > 0)
                {
                    _loadType = (int)ChildType.OnlyFile;
                }
                if ((loadType & (int)LoadType.OnlyFolder) > 0 && (loadType & (int)LoadType.OnlyFile) > 0)
                {
                    _loadType = (int)ChildType.Both;
                }
                #endregion

                // The 0 before pageSize is passed unchanged to the manager. newPageSize,
                // pageCount, totalCount and both child lists come back by ref.
                nRet = WebsiteUtility.Instance.EDoc2FolderManagement.GetPagedChildren(token, fId, _loadType, pageNum, sortField, sortDesc, 0, pageSize, ref newPageSize, ref pageCount, ref totalCount, ref orgChildFolders, ref orgChildFiles);
                if (nRet == (int)EDoc2Errors.SUCCESS)
                {
                    List<Dictionary<string, object>> filesInfo = new List<Dictionary<string, object>>();
                    // Only files are turned into dictionaries; the returned child folders are not
                    // added to the result.
                    if (orgChildFiles != null)
                    {
                        foreach (IEDoc2File file in orgChildFiles)
                        {
                            filesInfo.Add(GetFileDict(file, token));
                        }
                    }
                    result["files"] = filesInfo;
                    result["pageNum"] = pageNum;
                    result["pageSize"] = newPageSize;
                    result["pageCount"] = pageCount;
                    result["totalCount"] = totalCount;
                }
            }

            result["result"] = nRet;

            // Only the impersonated publish token is undone; a token from GetTokenByCondition was
            // not created here and is left alone.
            if (!string.IsNullOrEmpty(publishToken))
            {
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
            }
        }

        /// <summary>
        /// Searches folders by the keyword in form field "fNm" and returns the manager's folder
        /// objects unchanged. "psnFldId" falls back to 0 when absent or non-numeric, since TryParse
        /// sets its out value to 0 on failure.
        /// </summary>
        protected void GetFolderListByName(Dictionary<string, object> result)
        {
            string token = GetTokenByCondition();
            //关键字
            string fileName = (string)Context.Request.Form["fNm"];

            int psnFldId = 0;
            int.TryParse((string)Context.Request.Form["psnFldId"], out psnFldId);

            List<EDoc2FolderInfo> folders;
            int nRet = WebsiteUtility.Instance.DocumentManagement.GetFolderListByName(token, fileName, psnFldId, out folders);
            // On failure only the code is returned and no "folders" key is written.
            if (nRet != (int)EDoc2Errors.SUCCESS)
            {
                result["result"] = nRet;
                return;
            }

            result["folders"] = folders;
            result["result"] = nRet;
        }
        #endregion
    }
}
