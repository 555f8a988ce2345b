using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folders: the lists of a folder's children, and creating, renaming, moving, copying and deleting folders.
    /// A folder's path is the chain of folder ids from its top folder, joined by '\'.
    /// </summary>
    public partial class DocumentManagement
    {
        private const char PathSeparator = '\\';

        private static readonly char[] InvalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        private static readonly int[] TopFolderIds = { TopPublicFolderId, TopPersonalFolderId, TopAttachmentFolderId, TopCompressedFolderId, TopTeamFolderId };

        /// <summary>
        /// The bit that lets a user create a folder in a folder (as FolderOperationManager.HaveCreateFolderPerm reads it).
        /// </summary>
        private const int CreateFolderPermission = 0x40;

        /// <summary>
        /// The personal folder of the user, made under the personal folders' top folder the first time it is asked for.
        /// </summary>
        public int GetTopPersonalFolderId(UserInfo user, out int personalFolderId)
        {
            personalFolderId = 0;
            if (user == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DmsFolderDataEntity folder = _instance.DataProviderManager.DmsFolderDataProvider.SelectFirstOrDefault(f => f.ParentFolderId == TopPersonalFolderId && f.FolderCreateOperator == user.IdentityId && !f.IsDeleted);
            personalFolderId = folder == null ? InsertFolder(GetFolderEntity(TopPersonalFolderId), user.Account, string.Empty, string.Empty, user.IdentityId, user.Name).FolderId : folder.FolderId;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The company folder, the top of the public folders.
        /// </summary>
        public int GetTopPublicFolderId(string token, out int publicFolderId)
        {
            publicFolderId = TopPublicFolderId;
            return CheckToken(token);
        }

        /// <summary>
        /// One page of the folder's children that the user may list (its folders first, then its files) as the lists show them; without a
        /// page size (in the arguments or the instance's DocListPageSize) the page holds them all.
        /// argsXml: &lt;GetListArgs&gt;&lt;PageNum/&gt;&lt;PageSize/&gt;&lt;SortInfoName/&gt;&lt;SortDesc/&gt;&lt;/GetListArgs&gt;.
        /// </summary>
        public int GetFolderChildren(string token, int folderId, int docViewId, string argsXml, out IDocListInfo docList)
        {
            docList = null;
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (GetFolderEntity(folderId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            XElement args = string.IsNullOrWhiteSpace(argsXml) ? new XElement("GetListArgs") : XElement.Parse(argsXml);
            int pageNum = Math.Max(1, ArgOf(args, "PageNum", 1));
            int pageSize = ArgOf(args, "PageSize", _instance.InstanceConfiguration.DocListPageSize);
            string sortName = ((string)args.Element("SortInfoName") ?? "basic:name").Split(':').Last();
            bool sortDesc = string.Equals((string)args.Element("SortDesc"), "true", StringComparison.OrdinalIgnoreCase);

            List<Dictionary<string, object>> folders = SortChildren(GetChildFolderEntities(folderId).Where(f => CanList(userId, f)).Select(ToFolderDict), sortName, sortDesc);
            List<Dictionary<string, object>> files = SortChildren(ChildFileDicts(folderId).Where(f => CanListFile(userId, f)), sortName, sortDesc);
            if (pageSize < 1)
            {
                pageSize = Math.Max(1, folders.Count + files.Count);
            }
            int skip = (pageNum - 1) * pageSize;
            docList = new IDocListInfo
            {
                FoldersInfo = folders.Skip(skip).Take(pageSize).ToList(),
                InfoItems = ListColumns(),
                Settings = new Dictionary<string, object>
                {
                    { "docViewId", docViewId },
                    { "pageNum", pageNum },
                    { "pageSize", pageSize },
                    { "totalCount", folders.Count + files.Count }
                }
            };
            docList.FilesInfo = files.Skip(Math.Max(0, skip - folders.Count)).Take(pageSize - docList.FoldersInfo.Count).ToList();
            return result;
        }

        /// <summary>
        /// The folder, its columns (none when the user may not list it) and one page of its children.
        /// </summary>
        public int GetFolderChildren(string token, int folderId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out IDocListInfo docList, bool noCalcPerm)
        {
            thisFolder = null;
            docList = null;
            int result = GetFolderById(token, folderId, out folder);
            if (result == (int)EDocErrorCode.Success)
            {
                UserInfoOf(token, out int userId, out result);
                thisFolder = CanList(userId, GetFolderEntity(folderId)) ? ToFolderDict(GetFolderEntity(folderId)) : null;
                result = GetFolderChildren(token, folderId, 0, argsXml, out docList);
            }
            return result;
        }

        public int GetPersonFolderChildren(string token, int folderId, string argsXml, out IEDoc2Folder folder, out Dictionary<string, object> thisFolder, out IDocListInfo docList)
        {
            return GetFolderChildren(token, folderId, argsXml, out folder, out thisFolder, out docList, false);
        }

        /// <summary>
        /// Creates a folder in the parent folder. An empty name, a name with \ / : * ? " &lt; &gt; |, or a missing
        /// parent are refused; a name that a folder of the parent already has (in any case) answers DuplicatedObject;
        /// a user without the create-folder permission on the parent, DS_AccessDenyed (but in the teams' folder,
        /// where every user makes his teams).
        /// </summary>
        public int CreateFolder(string token, int parentFolderId, string folderName, string folderCode, long maxFolderSize, long maxFileSize, long alertSize, string folderRemark, string forbiddenFileExtensions, int securityLevelId, out IEDoc2Folder folder, string userDefined = "")
        {
            folder = null;
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity parent = GetFolderEntity(parentFolderId);
            result = CheckNewName(parent, folderName, 0);
            if (result == (int)EDocErrorCode.Success && parentFolderId != TopTeamFolderId)
            {
                result = CheckPermission(user, CreateFolderPermission, new[] { parent }, new DmsFileDataEntity[0]);
            }
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity entity = InsertFolder(parent, folderName.Trim(), folderCode, folderRemark, user.IdentityId, user.Name, entity =>
            {
                entity.FolderMaxFolderSize = maxFolderSize;
                entity.FolderAlertSize = alertSize;
                entity.FolderMaxFileSize = maxFileSize;
                entity.FolderForbiddenFileExtensions = forbiddenFileExtensions;
                entity.SecurityLevelId = securityLevelId;
            });
            folder = ToFolder(entity);
            _instance.SearchManagement.IndexFolder(folder);
            return result;
        }

        /// <summary>
        /// Creates a folder at the top of the company folder, refused as CreateFolder refuses.
        /// </summary>
        public int CreateRootFolder(string token, string folderName, string folderCode, string folderRemark)
        {
            return CreateFolder(token, TopPublicFolderId, folderName, folderCode, 0, 0, 0, folderRemark, string.Empty, 0, out IEDoc2Folder folder);
        }

        /// <summary>
        /// One page of the folders at the top of the company folder whose name holds folderName (all for none),
        /// sorted by a column of the folder (its name when there is no such column).
        /// </summary>
        public int GetRootFolderList(string token, string folderName, int pageNum, int pageSize, string sortField, bool sortDesc, out int totalCount, out List<EDoc2FolderInfo> folderList)
        {
            totalCount = 0;
            folderList = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<DmsFolderDataEntity> folders = GetChildFolderEntities(TopPublicFolderId)
                .Where(f => string.IsNullOrEmpty(folderName) || f.FolderName.IndexOf(folderName, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            System.Reflection.PropertyInfo sortBy = typeof(DmsFolderDataEntity).GetProperty(sortField ?? string.Empty) ?? typeof(DmsFolderDataEntity).GetProperty("FolderName");
            folders = (sortDesc ? folders.OrderByDescending(f => sortBy.GetValue(f)) : folders.OrderBy(f => sortBy.GetValue(f))).ToList();
            totalCount = folders.Count;
            folderList = new List<EDoc2FolderInfo>();
            foreach (DmsFolderDataEntity folder in pageSize > 0 ? folders.Skip((Math.Max(1, pageNum) - 1) * pageSize).Take(pageSize) : folders)
            {
                GetFolderById(token, folder.FolderId, out EDoc2FolderInfo info);
                folderList.Add(info);
            }
            return result;
        }

        /// <summary>
        /// Renames the folder; the top folders keep their names. Refuses a user without the edit permission on it
        /// (DS_AccessDenyed), and a name as CreateFolder does.
        /// </summary>
        public int RenameFolder(string token, int folderId, string newName)
        {
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null || TopFolderIds.Contains(folderId))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            result = CheckPermission(user, (int)DocPermMask.UpdateFolder, new[] { folder }, new DmsFileDataEntity[0]);
            if (result == (int)EDocErrorCode.Success)
            {
                result = CheckNewName(GetFolderEntity(folder.ParentFolderId), newName, folderId);
            }
            if (result == (int)EDocErrorCode.Success)
            {
                folder.FolderName = newName.Trim();
                Touch(folder, user);
                _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
                _instance.SearchManagement.IndexFolder(ToFolder(folder));
            }
            return result;
        }

        /// <summary>
        /// Moves the folders (with all they hold) and the files into the target folder. A folder can't go into
        /// itself or one of its subfolders (InvalidTargetFolder), nor beside a folder of its name (DuplicatedObject).
        /// Unless ignorePermission, a user needs the delete permission on what leaves its folder, and on the target
        /// the create-folder permission for folders and the upload permission (UpdateFolder, as the mobile upload
        /// reads it) for files (else DS_AccessDenyed). The move is done when the call returns; taskId names it.
        /// </summary>
        public int MoveAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool ignorePermission, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (!ignorePermission)
            {
                List<DmsFolderDataEntity> folders = (folderIds ?? new int[0]).Select(GetFolderEntity).Where(f => f != null).ToList();
                List<DmsFileDataEntity> files = (fileIds ?? new int[0]).Select(GetFileEntity).Where(f => f != null).ToList();
                DmsFolderDataEntity target = GetFolderEntity(targetFolderId);
                result = CheckPermission(user, (int)DocPermMask.DeleteFolder, folders, files);
                if (result == (int)EDocErrorCode.Success && target != null)
                {
                    result = CheckTargetPermission(user, target, folders.Count > 0, files.Count > 0);
                }
            }
            return result == (int)EDocErrorCode.Success ? MoveFolders(folderIds, fileIds, targetFolderId, user.IdentityId, user.Name) : result;
        }

        public int MoveIgnorePermAsync(string token, int operatorId, string operatorName, int[] folderIds, int[] fileIds, int targetFolderId, bool keepPermission, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            int result = CheckToken(token);
            return result == (int)EDocErrorCode.Success ? MoveFolders(folderIds, fileIds, targetFolderId, operatorId, operatorName) : result;
        }

        /// <summary>
        /// The permission a user needs on the folder that folders (create-folder) and files (UpdateFolder) come into.
        /// </summary>
        private int CheckTargetPermission(UserInfo user, DmsFolderDataEntity target, bool folders, bool files)
        {
            return CheckPermission(user, (folders ? CreateFolderPermission : 0) | (files ? (int)DocPermMask.UpdateFolder : 0), new[] { target }, new DmsFileDataEntity[0]);
        }

        /// <summary>
        /// Copies the folders (with their subfolders) and the files into the target folder; refuses a target, names and
        /// a user without the permissions on the target as MoveAsync does, and a user without the download permission
        /// on the folders and files (DS_AccessDenyed).
        /// </summary>
        public int CopyAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copyMetadata, bool copyPermission, bool copyCustomEvents, int shareId, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFolderDataEntity target = GetFolderEntity(targetFolderId);
            List<DmsFolderDataEntity> folders = (folderIds ?? new int[0]).Select(GetFolderEntity).ToList();
            result = CheckTarget(target, folders, true);
            if (result == (int)EDocErrorCode.Success)
            {
                result = CheckPermission(user, (int)DocPermMask.DownloadFile, folders, (fileIds ?? new int[0]).Select(GetFileEntity).Where(f => f != null));
            }
            if (result == (int)EDocErrorCode.Success)
            {
                result = CheckTargetPermission(user, target, folders.Count > 0, fileIds != null && fileIds.Length > 0);
            }
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            foreach (DmsFolderDataEntity folder in folders)
            {
                CopyFolder(folder, target, user);
            }
            return CopyFiles(fileIds, target, user);
        }

        /// <summary>
        /// Deletes the folders and files: into the recycle bin (marked deleted, with the time and who did it), or
        /// for good with all they hold. The top folders are not deleted, nor anything when the user lacks the delete
        /// permission on one of them (DS_AccessDenyed).
        /// </summary>
        public int DeleteAsync(string token, int[] folderIds, int[] fileIds, bool toRecycleBin, out string taskId)
        {
            taskId = Guid.NewGuid().ToString("N");
            UserInfo user;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<DmsFolderDataEntity> folders = (folderIds ?? new int[0]).Select(GetFolderEntity).ToList();
            if (folders.Any(f => f == null || TopFolderIds.Contains(f.FolderId)))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            result = CheckPermission(user, (int)DocPermMask.DeleteFolder, folders, (fileIds ?? new int[0]).Select(GetFileEntity).Where(f => f != null));
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            foreach (DmsFolderDataEntity folder in folders)
            {
                AddChildFolders(folder.ParentFolderId, -1);
                if (toRecycleBin)
                {
                    folder.IsDeleted = true;
                    folder.FolderDeleteTime = DateTime.Now;
                    folder.FolderDeleteOperator = user.IdentityId;
                    folder.FolderDeleteOperatorName = user.Name;
                    _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
                }
                else
                {
                    foreach (DmsFolderDataEntity inside in FolderTree(folder))
                    {
                        foreach (DmsFileDataEntity file in _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == inside.FolderId))
                        {
                            foreach (DmsFileVerDataEntity fileVer in _instance.DataProviderManager.DmsFileVerDataProvider.Query(v => v.FileId == file.FileId))
                            {
                                DeleteFileVerWithContent(fileVer);
                            }
                            _instance.DataProviderManager.DmsFileDataProvider.Delete(file);
                        }
                        _instance.DataProviderManager.DmsFolderDataProvider.Delete(inside);
                    }
                }
            }
            foreach (int fileId in fileIds ?? new int[0])
            {
                result = DeleteFile(token, fileId, toRecycleBin, string.Empty, string.Empty);
                if (result != (int)EDocErrorCode.Success)
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the folders and files, into the recycle bin unless purge (or not toRecycleBin) deletes them for good.
        /// </summary>
        public int Delete(string token, int[] folderIds, int[] fileIds, bool toRecycleBin, bool purge, bool ignoreLock, string remark)
        {
            return DeleteAsync(token, folderIds, fileIds, toRecycleBin && !purge, out string taskId);
        }

        /// <summary>
        /// Moves the folders and files as MoveAsync does, in the name of the operator.
        /// </summary>
        public int MoveIgnorePerm(string token, int operatorId, string operatorName, int[] folderIds, int[] fileIds, int targetFolderId, bool recursive, bool keepPermission)
        {
            return MoveIgnorePermAsync(token, operatorId, operatorName, folderIds, fileIds, targetFolderId, keepPermission, out string taskId);
        }

        /// <summary>
        /// The folders directly in the folder, newest first, that the user created; for the user's own token.
        /// </summary>
        public int GetChildFolderListByUserId(string token, int folderId, int userId, out List<IEDoc2Folder> folders)
        {
            folders = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                folders = GetChildFolderEntities(folderId).Where(f => f.FolderCreateOperator == userId).Select(ToFolder).ToList();
            }
            return result;
        }

        private int MoveFolders(int[] folderIds, int[] fileIds, int targetFolderId, int operatorId, string operatorName)
        {
            DmsFolderDataEntity target = GetFolderEntity(targetFolderId);
            List<DmsFolderDataEntity> folders = (folderIds ?? new int[0]).Select(GetFolderEntity).ToList();
            int result = CheckTarget(target, folders);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            foreach (DmsFolderDataEntity folder in folders.Where(f => f.ParentFolderId != target.FolderId))
            {
                string oldPath = folder.FolderPath;
                string newPath = target.FolderPath + PathSeparator + folder.FolderId;
                foreach (DmsFolderDataEntity inside in FolderTree(folder))
                {
                    inside.FolderPath = newPath + inside.FolderPath.Substring(oldPath.Length);
                    _instance.DataProviderManager.DmsFolderDataProvider.Update(inside);
                    _instance.SearchManagement.IndexFolder(ToFolder(inside));
                }
                foreach (DmsFileDataEntity file in _instance.DataProviderManager.DmsFileDataProvider.Query(f => f.FilePath.Length >= oldPath.Length).Where(f => f.FilePath == oldPath || f.FilePath.StartsWith(oldPath + PathSeparator)))
                {
                    file.FilePath = newPath + file.FilePath.Substring(oldPath.Length);
                    _instance.DataProviderManager.DmsFileDataProvider.Update(file);
                    _instance.SearchManagement.IndexFile(file.FileId);
                }
                AddChildFolders(folder.ParentFolderId, -1);
                AddChildFolders(target.FolderId, 1);
                folder.ParentFolderId = target.FolderId;
                folder.FolderModifyTime = DateTime.Now;
                folder.FolderModifyOperator = operatorId;
                folder.FolderModifyOperatorName = operatorName;
                _instance.DataProviderManager.DmsFolderDataProvider.Update(folder);
                _instance.SearchManagement.IndexFolder(ToFolder(folder));
            }
            return MoveFiles(fileIds, target, operatorId, operatorName);
        }

        /// <summary>
        /// Success when the target exists and is neither one of the folders nor inside one, and holds no other
        /// folder of the name of one of them (for a copy, not even the folder itself).
        /// </summary>
        private int CheckTarget(DmsFolderDataEntity target, List<DmsFolderDataEntity> folders, bool copying = false)
        {
            if (folders.Any(f => f == null) || target == null)
            {
                return (int)EDocErrorCode.InvalidTargetFolder;
            }
            foreach (DmsFolderDataEntity folder in folders)
            {
                if (target.FolderPath == folder.FolderPath || target.FolderPath.StartsWith(folder.FolderPath + PathSeparator))
                {
                    return (int)EDocErrorCode.InvalidTargetFolder;
                }
                if ((copying || folder.ParentFolderId != target.FolderId) && SiblingNamed(target.FolderId, folder.FolderName, copying ? 0 : folder.FolderId) != null)
                {
                    return (int)EDocErrorCode.DuplicatedObject;
                }
            }
            return (int)EDocErrorCode.Success;
        }

        private void CopyFolder(DmsFolderDataEntity folder, DmsFolderDataEntity target, UserInfo user)
        {
            DmsFolderDataEntity copy = InsertFolder(target, folder.FolderName, folder.FolderCode, folder.FolderRemark, user.IdentityId, user.Name, entity =>
            {
                entity.FolderMaxFolderSize = folder.FolderMaxFolderSize;
                entity.FolderAlertSize = folder.FolderAlertSize;
                entity.FolderMaxFileSize = folder.FolderMaxFileSize;
                entity.FolderForbiddenFileExtensions = folder.FolderForbiddenFileExtensions;
                entity.FolderExtensionVerifyType = folder.FolderExtensionVerifyType;
                entity.SecurityLevelId = folder.SecurityLevelId;
            });
            _instance.SearchManagement.IndexFolder(ToFolder(copy));
            foreach (DmsFolderDataEntity child in GetChildFolderEntities(folder.FolderId))
            {
                CopyFolder(child, copy, user);
            }
            CopyFiles(ChildFileDicts(folder.FolderId).Select(f => Convert.ToInt32(f["id"])).ToArray(), copy, user);
        }

        /// <summary>
        /// The folder and every folder under it, deleted ones included (the paths are compared here: the database's
        /// LIKE takes their '\' as its escape).
        /// </summary>
        private IList<DmsFolderDataEntity> FolderTree(DmsFolderDataEntity folder)
        {
            string inside = folder.FolderPath + PathSeparator;
            int length = inside.Length;
            List<DmsFolderDataEntity> tree = _instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.FolderPath.Length > length).Where(f => f.FolderPath.StartsWith(inside)).ToList();
            tree.Add(folder);
            return tree;
        }

        private int CheckNewName(DmsFolderDataEntity parent, string name, int folderId)
        {
            if (parent == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(InvalidNameChars) >= 0)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            return SiblingNamed(parent.FolderId, name.Trim(), folderId) == null ? (int)EDocErrorCode.Success : (int)EDocErrorCode.DuplicatedObject;
        }

        private DmsFolderDataEntity SiblingNamed(int parentFolderId, string name, int exceptFolderId)
        {
            return GetChildFolderEntities(parentFolderId).FirstOrDefault(f => f.FolderId != exceptFolderId && string.Equals(f.FolderName, name, StringComparison.OrdinalIgnoreCase));
        }

        private DmsFolderDataEntity InsertFolder(DmsFolderDataEntity parent, string name, string code, string remark, int operatorId, string operatorName, Action<DmsFolderDataEntity> settings = null)
        {
            DateTime now = DateTime.Now;
            var entity = new DmsFolderDataEntity
            {
                FolderType = parent.FolderType,
                FolderName = name,
                FolderCode = code,
                FolderRemark = remark,
                ParentFolderId = parent.FolderId,
                FolderPath = parent.FolderPath,
                FolderCreateTime = now,
                FolderCreateOperator = operatorId,
                FolderCreateOperatorName = operatorName,
                FolderModifyTime = now,
                FolderModifyOperator = operatorId,
                FolderModifyOperatorName = operatorName
            };
            settings?.Invoke(entity);
            _instance.DataProviderManager.DmsFolderDataProvider.Insert(entity);
            entity.FolderPath = parent.FolderPath + PathSeparator + entity.FolderId;
            _instance.DataProviderManager.DmsFolderDataProvider.Update(entity);
            AddChildFolders(parent.FolderId, 1);
            return entity;
        }

        private void AddChildFolders(int folderId, int count)
        {
            _instance.DataProviderManager.DmsFolderDataProvider.UpdateBYHQL(
                "update DmsFolderDataEntity set FolderChildFoldersCount = FolderChildFoldersCount + :count where FolderId = :folderId",
                new System.Collections.Hashtable { { "count", count }, { "folderId", folderId } });
        }

        private static void Touch(DmsFolderDataEntity folder, UserInfo user)
        {
            folder.FolderModifyTime = DateTime.Now;
            folder.FolderModifyOperator = user.IdentityId;
            folder.FolderModifyOperatorName = user.Name;
        }

        private static int ArgOf(XElement args, string name, int defaultValue)
        {
            int value;
            return int.TryParse((string)args.Element(name), out value) ? value : defaultValue;
        }

        private static List<Dictionary<string, object>> SortChildren(IEnumerable<Dictionary<string, object>> children, string sortName, bool sortDesc)
        {
            Func<Dictionary<string, object>, object> key = d => d.TryGetValue(sortName, out object value) && value != null ? value : d["name"];
            return (sortDesc ? children.OrderByDescending(key) : children.OrderBy(key)).ToList();
        }

        /// <summary>
        /// The columns of the document lists.
        /// </summary>
        private static List<DocInfo.DocInfoItem> ListColumns()
        {
            return new[] { "name", "size", "editorName", "modifyTime", "curVerNumStr" }
                .Select(name => new DocInfo.DocInfoItem { DataType = "basic", Name = "basic:" + name, Title = name, Width = name == "name" ? 300 : 120 })
                .ToList();
        }

        /// <summary>
        /// A folder's columns as the folder lists show them.
        /// </summary>
        private static Dictionary<string, object> ToFolderDict(DmsFolderDataEntity folder)
        {
            return new Dictionary<string, object>
            {
                { "type", folder.FolderType == 1 ? 1 : 4 },
                { "id", folder.FolderId },
                { "name", folder.FolderName },
                { "code", folder.FolderCode },
                { "path", folder.FolderPath },
                { "parentFolderId", folder.ParentFolderId },
                { "folderType", folder.FolderType },
                { "state", folder.FolderState },
                { "size", folder.FolderSize },
                { "alertSize", folder.FolderAlertSize },
                { "maxFolderSize", folder.FolderMaxFolderSize },
                { "maxFileSize", folder.FolderMaxFileSize },
                { "forbiddenFileExtensions", folder.FolderForbiddenFileExtensions },
                { "securityLevel", folder.SecurityLevelId },
                { "securityLevelId", folder.SecurityLevelId },
                { "childFolderCount", folder.FolderChildFoldersCount },
                { "childFileCount", folder.FolderChildFilesCount },
                { "createTime", folder.FolderCreateTime },
                { "creatorId", folder.FolderCreateOperator },
                { "creatorName", folder.FolderCreateOperatorName },
                { "modifyTime", folder.FolderModifyTime },
                { "editorId", folder.FolderModifyOperator },
                { "editorName", folder.FolderModifyOperatorName },
                { "remark", folder.FolderRemark },
                { "isDeleted", folder.IsDeleted }
            };
        }
    }
}
