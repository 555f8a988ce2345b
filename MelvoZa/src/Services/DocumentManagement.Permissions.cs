using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// The permissions of users, departments, positions and groups on folders and files (table DmsDocPermission),
    /// and a user's permission worked out from them (PermModule.DocPermCalculator).
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The bit that lets a user see a folder or file in the lists (PERM_DOC_READ, as the reports read it).
        /// </summary>
        private const int ListPermission = 1;

        private bool CanList(int userId, DmsFolderDataEntity folder)
        {
            return (_instance.PermModule.DocPermCalculator.CalculateFolderPerm(folder.FolderId, folder.FolderPath, folder.FolderCreateOperator, userId) & ListPermission) != 0;
        }

        private bool CanListFile(int userId, Dictionary<string, object> file)
        {
            return (_instance.PermModule.DocPermCalculator.CalculateFilePerm(ToFile(GetFileEntity((int)file["id"])), userId) & ListPermission) != 0;
        }

        /// <summary>
        /// Success when the user holds the bit (DocPermMask) on every folder and file, else access denied. The files in the
        /// attachments' folder stand outside the folder permissions (their download check lets them through, and the
        /// messages let their creator delete them).
        /// </summary>
        private int CheckPermission(UserInfo user, int bit, IEnumerable<DmsFolderDataEntity> folders, IEnumerable<DmsFileDataEntity> files)
        {
            bool held = folders.All(f => (_instance.PermModule.DocPermCalculator.CalculateFolderPerm(f.FolderId, f.FolderPath, f.FolderCreateOperator, user.IdentityId) & bit) == bit)
                && files.All(f => f.ParentFolderId == TopAttachmentFolderId || (_instance.PermModule.DocPermCalculator.CalculateFilePerm(ToFile(f), user.IdentityId) & bit) == bit);
            return held ? (int)EDocErrorCode.Success : EDoc2WebCode.DS_AccessDenyed;
        }

        public IDocPermissionEntry Init_DocPermissionEntry(int entryId, int memberType, int memberId, string memberName, int perm, int permFolders, int permFiles, DateTime startTime, DateTime endTime)
        {
            return new DocPermissionEntry { EntryId = entryId, MemberType = memberType, MemberId = memberId, MemberName = memberName, Permission = perm, PermFolders = permFolders, PermFiles = permFiles, StartTime = startTime, ExpiredTime = endTime };
        }

        /// <summary>
        /// Adds, deletes and changes the members' permissions on the folder (recursive: on every folder below it
        /// too). Only who holds every permission on the folder (the administrator, its creator) may.
        /// </summary>
        public int SetFolderPermissions(string token, int folderId, List<IDocPermissionEntry> addEntries, List<IDocPermissionEntry> deleteEntries, List<IDocPermissionEntry> updateEntries, bool recursive)
        {
            int result = GetFolderUserPermission(token, folderId, out int permission);
            if (result == (int)EDocErrorCode.Success && permission != -1)
            {
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<int> folderIds = new List<int> { folderId };
            if (recursive)
            {
                string below = GetFolderEntity(folderId).FolderPath + PathSeparator;
                folderIds.AddRange(_instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted).Where(f => f.FolderPath.StartsWith(below)).Select(f => f.FolderId));
            }
            foreach (int id in folderIds)
            {
                SavePermissions(EDoc2AccessType.Folder, id, addEntries, deleteEntries, updateEntries);
            }
            return result;
        }

        /// <summary>
        /// Adds, deletes and changes the members' permissions on the file, as SetFolderPermissions does on its folder.
        /// </summary>
        public int SetFilePermissions(string token, int fileId, List<IDocPermissionEntry> addEntries, List<IDocPermissionEntry> deleteEntries, List<IDocPermissionEntry> updateEntries, bool recursive)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            int result = GetFolderUserPermission(token, file.ParentFolderId, out int permission);
            if (result == (int)EDocErrorCode.Success && permission != -1)
            {
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                SavePermissions(EDoc2AccessType.File, fileId, addEntries, deleteEntries, updateEntries);
            }
            return result;
        }

        /// <summary>
        /// A member's permission on a folder or file is one row: an added or changed entry replaces the member's
        /// row, a deleted one removes it.
        /// </summary>
        private void SavePermissions(EDoc2AccessType entryType, int entryId, params List<IDocPermissionEntry>[] addDeleteUpdate)
        {
            for (int i = 0; i < addDeleteUpdate.Length; i++)
            {
                foreach (IDocPermissionEntry entry in addDeleteUpdate[i] ?? new List<IDocPermissionEntry>())
                {
                    DmsDocPermissionDataEntity row = PermissionEntities(entryType, entryId).FirstOrDefault(p => p.MemberType == entry.MemberType && p.MemberId == entry.MemberId);
                    if (i == 1)
                    {
                        if (row != null)
                        {
                            _instance.DataProviderManager.DmsDocPermissionDataProvider.Delete(row);
                        }
                        continue;
                    }
                    bool isNew = row == null;
                    row = row ?? new DmsDocPermissionDataEntity { EntryType = (int)entryType, EntryId = entryId, MemberType = entry.MemberType, MemberId = entry.MemberId };
                    row.Permission = entry.Permission;
                    row.PermFolders = entry.PermFolders;
                    row.PermFiles = entry.PermFiles;
                    row.PermFileVers = entry.PermFileVers;
                    row.PermFileAttachs = entry.PermFileAttachs;
                    row.PermCateId = entry.PermCateId;
                    row.StartTime = entry.StartTime;
                    row.ExpiredTime = entry.ExpiredTime;
                    if (isNew)
                    {
                        _instance.DataProviderManager.DmsDocPermissionDataProvider.Insert(row);
                    }
                    else
                    {
                        _instance.DataProviderManager.DmsDocPermissionDataProvider.Update(row);
                    }
                }
            }
        }

        private IList<DmsDocPermissionDataEntity> PermissionEntities(EDoc2AccessType entryType, int entryId)
        {
            int type = (int)entryType;
            return _instance.DataProviderManager.DmsDocPermissionDataProvider.Query(p => p.EntryType == type && p.EntryId == entryId);
        }

        /// <summary>
        /// The permissions given on the folder or file itself, and those it inherits from the folders above it
        /// (for a file: its folder and those above it), nearest first.
        /// </summary>
        internal void GetAllPermissionEntryList(EDoc2AccessType entryType, int entryId, string folderPath, out List<IDocPermissionEntry> permissions, out List<IDocPermissionEntry> inheritedPermissions)
        {
            permissions = PermissionEntities(entryType, entryId).Select(ToPermissionEntry).ToList();
            IEnumerable<string> above = (folderPath ?? string.Empty).Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Reverse();
            inheritedPermissions = above.Skip(entryType == EDoc2AccessType.Folder ? 1 : 0)
                .SelectMany(id => PermissionEntities(EDoc2AccessType.Folder, int.Parse(id)).Select(ToPermissionEntry)).ToList();
        }

        /// <summary>
        /// One page (pageNum from 1; all for a pageSize of 0 or less) of the permissions given on the folders or
        /// files, by folder or file; total: how many there are.
        /// </summary>
        internal List<DocPermissionEntry> PermissionPage(EDoc2AccessType entryType, IEnumerable<int> entryIds, int pageNum, int pageSize, ref int total)
        {
            int type = (int)entryType;
            List<int> ids = entryIds.ToList();
            List<DmsDocPermissionDataEntity> rows = _instance.DataProviderManager.DmsDocPermissionDataProvider.Query(p => p.EntryType == type && ids.Contains(p.EntryId)).OrderBy(p => p.EntryId).ThenBy(p => p.Id).ToList();
            total = rows.Count;
            IEnumerable<DmsDocPermissionDataEntity> page = pageSize > 0 ? rows.Skip((Math.Max(1, pageNum) - 1) * pageSize).Take(pageSize) : rows;
            return page.Select(r => (DocPermissionEntry)ToPermissionEntry(r)).ToList();
        }

        /// <summary>
        /// The bits and times of the permissions that reach the user on the folder (its own and inherited ones, OR-ed
        /// together): from the earliest start to the latest expiry; none for a folder that is not there.
        /// </summary>
        public int GetPermEntryInfoByUserId(string token, int folderId, int userId, out int perm, out int permFolders, out int permFiles, out int permFileVers, out DateTime beginDate, out DateTime endDate)
        {
            perm = permFolders = permFiles = permFileVers = 0;
            beginDate = endDate = DateTime.MinValue;
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            List<DmsDocPermissionDataEntity> entries = ((DocPermCalculator)_instance.PermModule.DocPermCalculator).EntriesOf(userId, folder.FolderPath, 0);
            foreach (DmsDocPermissionDataEntity entry in entries)
            {
                perm |= entry.Permission;
                permFolders |= entry.PermFolders;
                permFiles |= entry.PermFiles;
                permFileVers |= entry.PermFileVers;
            }
            if (entries.Count > 0)
            {
                beginDate = entries.Min(e => e.StartTime);
                endDate = entries.Any(e => e.ExpiredTime == DateTime.MinValue) ? DateTime.MinValue : entries.Max(e => e.ExpiredTime);
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetPermEntryInfoByUserId(string token, int folderId, int userId, out int perm, out int permFolders, out int permFiles, out int permFileVers)
        {
            return GetPermEntryInfoByUserId(token, folderId, userId, out perm, out permFolders, out permFiles, out permFileVers, out DateTime beginDate, out DateTime endDate);
        }

        /// <summary>
        /// The user's permission on the file (0 for a file that is not there).
        /// </summary>
        public int GetFileUserPermission(int userId, int fileId, ref int permission)
        {
            IEDoc2File file = ToFile(GetFileEntity(fileId));
            permission = file == null ? 0 : _instance.PermModule.DocPermCalculator.CalculateFilePerm(file, userId);
            return file == null ? EDoc2WebCode.DS_FileNotFound : (int)EDocErrorCode.Success;
        }

        internal IDocPermissionEntry ToPermissionEntry(DmsDocPermissionDataEntity row)
        {
            return new DocPermissionEntry
            {
                EntryId = row.EntryId, MemberType = row.MemberType, MemberId = row.MemberId, MemberName = _instance.OrgnizationManagement.GetMemberName(row.MemberType, row.MemberId, false),
                Permission = row.Permission, PermFolders = row.PermFolders, PermFiles = row.PermFiles, PermFileVers = row.PermFileVers, PermFileAttachs = row.PermFileAttachs,
                PermCateId = row.PermCateId, StartTime = row.StartTime, ExpiredTime = row.ExpiredTime
            };
        }

        /// <summary>
        /// All the permissions on the folder: its own, then those it inherits from the folders above it.
        /// </summary>
        public int GetAllUserPermissionInFolder(string token, int folderId, out List<IDocPermissionEntry> permissions)
        {
            permissions = null;
            int result = _instance.EDoc2FolderManagement.GetAllPermissionEntryList(token, folderId, out List<IDocPermissionEntry> own, out List<IDocPermissionEntry> inherited);
            if (result == (int)EDocErrorCode.Success)
            {
                permissions = own.Concat(inherited).ToList();
            }
            return result;
        }

        /// <summary>
        /// All the permissions on the file: its own, then those it inherits from its folder and the folders above it.
        /// </summary>
        public int GetAllUserPermissionInFile(string token, int fileId, out List<IDocPermissionEntry> permissions)
        {
            permissions = null;
            int result = _instance.EDoc2FileManagement.GetAllPermissionEntryList(token, fileId, out List<IDocPermissionEntry> own, out List<IDocPermissionEntry> inherited);
            if (result == (int)EDocErrorCode.Success)
            {
                permissions = own.Concat(inherited).ToList();
            }
            return result;
        }

        /// <summary>
        /// The user's permission on the folder (0 for a folder that is not there).
        /// </summary>
        public int GetFolderUserPermission(int userId, int folderId, ref int permission)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            permission = folder == null ? 0 : _instance.PermModule.DocPermCalculator.CalculateFolderPerm(folderId, folder.FolderPath, folder.FolderCreateOperator, userId);
            return folder == null ? EDoc2WebCode.DS_FolderNotFound : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The signed-in user's permission on the folder: 0 and the bits, or the code of the token or folder check.
        /// </summary>
        public int GetFolderUserPermission(string token, int folderId, out int permission)
        {
            permission = 0;
            UserInfoOf(token, out int userId, out int result);
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (result == (int)EDocErrorCode.Success && folder == null)
            {
                result = EDoc2WebCode.DS_FolderNotFound;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                permission = _instance.PermModule.DocPermCalculator.CalculateFolderPerm(folderId, folder.FolderPath, folder.FolderCreateOperator, userId);
            }
            return result;
        }

        /// <summary>
        /// The signed-in user's permission on the file: 0 and the bits, or the code of the token or file check.
        /// </summary>
        public int GetFileUserPermission(string token, int fileId, out int permission)
        {
            permission = 0;
            UserInfoOf(token, out int userId, out int result);
            IEDoc2File file = ToFile(GetFileEntity(fileId));
            if (result == (int)EDocErrorCode.Success && file == null)
            {
                result = EDoc2WebCode.DS_FileNotFound;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                permission = _instance.PermModule.DocPermCalculator.CalculateFilePerm(file, userId);
            }
            return result;
        }
    }
}
