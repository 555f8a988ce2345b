using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Security;

namespace MelvoZa.Services
{
    /// <summary>
    /// The folder tree and the folder lists page by page: pages are numbered from 1, and a page size below 1 takes
    /// them all. A user sees the folders and files that he may list (the read bit).
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The folder as the folder tree shows it, with the signed-in user's permission on it (DPERM_FILE_UNKNOWN when
        /// noCalcPerm asks not to work it out).
        /// </summary>
        public int GetFolderByIdForLeft(string token, int folderId, out EDoc2FolderInfo folder, bool noCalcPerm = false)
        {
            int result = GetFolderById(token, folderId, out folder);
            if (result == (int)EDocErrorCode.Success)
            {
                int permission = (int)FilePerm.DPERM_FILE_UNKNOWN;
                if (!noCalcPerm)
                {
                    GetFolderUserPermission(token, folderId, out permission);
                }
                folder.Permission = permission;
            }
            return result;
        }

        /// <summary>
        /// One page of the folders directly in the folder, by name, as the folder tree lists them, and how many there
        /// are; each with the user's permission on it when getPermission says so (else DPERM_FILE_UNKNOWN).
        /// </summary>
        public int GetChildFolderList(string token, int folderId, int pageNum, int pageSize, out List<EDoc2FolderInfoLeft> folderList, out int totalCount, bool getPermission)
        {
            folderList = null;
            totalCount = 0;
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<DmsFolderDataEntity> folders = ListedChildFolders(userId, folderId);
            totalCount = folders.Count;
            folderList = Page(folders, pageNum, pageSize).Select(f => new EDoc2FolderInfoLeft
            {
                Id = f.FolderId,
                Name = f.FolderName,
                Path = f.FolderPath,
                FolderType = f.FolderType,
                Permission = getPermission ? _instance.PermModule.DocPermCalculator.CalculateFolderPerm(f.FolderId, f.FolderPath, f.FolderCreateOperator, userId) : (int)FilePerm.DPERM_FILE_UNKNOWN
            }).ToList();
            return result;
        }

        /// <summary>
        /// One page of the files directly in the folder, by name, with the number of pages and of files.
        /// </summary>
        public int GetPagedChildFileList(string token, int folderId, int pageSize, int pageNum, out int pageCount, out int totalCount, out List<IEDoc2File> files)
        {
            List<IEDoc2Folder> folders = null;
            files = null;
            int newPageSize = 0;
            pageCount = totalCount = 0;
            return GetPagedChildren(token, folderId, (int)ChildType.OnlyFile, pageNum, "name", false, pageSize, ref newPageSize, ref pageCount, ref totalCount, ref folders, ref files);
        }

        /// <summary>
        /// One page of the folder's folders, files or both (childType, ChildType), folders first, sorted by the column
        /// sortField ("basic:name" or "name"; by name when the lists have no such column). A page size below 1 takes the
        /// instance's DocListPageSize, and all of them when that is below 1 too; newPageSize is the page size taken.
        /// </summary>
        internal int GetPagedChildren(string token, int folderId, int childType, int pageNum, string sortField, bool sortDesc, int pageSize, ref int newPageSize, ref int pageCount, ref int totalCount, ref List<IEDoc2Folder> folders, ref List<IEDoc2File> files)
        {
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            return GetPagedChildren(userId, folderId, childType, pageNum, sortField, sortDesc, pageSize, ref newPageSize, ref pageCount, ref totalCount, ref folders, ref files);
        }

        /// <summary>
        /// As GetPagedChildren, for the user userId.
        /// </summary>
        internal int GetPagedChildren(int userId, int folderId, int childType, int pageNum, string sortField, bool sortDesc, int pageSize, ref int newPageSize, ref int pageCount, ref int totalCount, ref List<IEDoc2Folder> folders, ref List<IEDoc2File> files)
        {
            if (GetFolderEntity(folderId) == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            string sortName = (sortField ?? "name").Split(':').Last();
            List<Dictionary<string, object>> childFolders = childType == (int)ChildType.OnlyFile ? new List<Dictionary<string, object>>()
                : SortChildren(ListedChildFolders(userId, folderId).Select(ToFolderDict), sortName, sortDesc);
            List<Dictionary<string, object>> childFiles = childType == (int)ChildType.OnlyFolder ? new List<Dictionary<string, object>>()
                : SortChildren(ChildFileDicts(folderId).Where(f => CanListFile(userId, f)), sortName, sortDesc);
            newPageSize = pageSize > 0 ? pageSize : _instance.InstanceConfiguration.DocListPageSize;
            totalCount = childFolders.Count + childFiles.Count;
            pageCount = newPageSize > 0 ? (totalCount + newPageSize - 1) / newPageSize : 1;
            List<Dictionary<string, object>> page = Page(childFolders.Concat(childFiles).ToList(), pageNum, newPageSize);
            folders = page.Where(childFolders.Contains).Select(c => ToFolder(GetFolderEntity((int)c["id"]))).ToList();
            files = page.Where(childFiles.Contains).Select(c => ToFile(GetFileEntity((int)c["id"]))).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The folders whose name holds folderName, in the company folder's tree and in the personal folder
        /// personalFolderId's (none of those when 0), by path.
        /// </summary>
        public int GetFolderListByName(string token, string folderName, int personalFolderId, out List<EDoc2FolderInfo> folders)
        {
            folders = null;
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            string name = folderName ?? string.Empty;
            string publicPath = TopPublicFolderId + PathSeparator.ToString();
            string personalPath = GetFolderEntity(personalFolderId)?.FolderPath;
            folders = new List<EDoc2FolderInfo>();
            foreach (DmsFolderDataEntity found in _instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted && f.FolderName.Contains(name)).OrderBy(f => f.FolderPath))
            {
                bool inTree = found.FolderPath.StartsWith(publicPath) || (personalPath != null && (found.FolderPath == personalPath || found.FolderPath.StartsWith(personalPath + PathSeparator)));
                if (inTree && CanList(userId, found) && GetFolderById(token, found.FolderId, out EDoc2FolderInfo folder) == (int)EDocErrorCode.Success)
                {
                    folders.Add(folder);
                }
            }
            return result;
        }

        /// <summary>
        /// One page of the folder's children (as GetFolderChildren) with the folder's security strategy: whether it is on,
        /// whether its files open online only, and the outward policy of its encrypted files; each child with the signed-in
        /// user's permission on it ("permission") unless noCalcPerm asks not to work it out.
        /// </summary>
        public int GetFolderChildren(string token, int folderId, int docViewId, string argsXml, out IDocListInfo docList, bool noCalcPerm)
        {
            int result = GetFolderChildren(token, folderId, docViewId, argsXml, out docList);
            if (result == (int)EDocErrorCode.Success)
            {
                _instance.SecurityManagement.GetFolderSecurityStrategy(token, folderId, out FolderSecurityStrategy strategy);
                docList.SecurityEnable = strategy.Enabled;
                docList.MustOnline = strategy.MustOnline;
                docList.CiphertextOutwardPolicy = strategy.CiphertextOutwardPolicy;
                foreach (Dictionary<string, object> child in docList.FoldersInfo.Concat(docList.FilesInfo).Where(c => !noCalcPerm))
                {
                    int permission;
                    if (child.ContainsKey("fileType"))
                    {
                        GetFileUserPermission(token, (int)child["id"], out permission);
                    }
                    else
                    {
                        GetFolderUserPermission(token, (int)child["id"], out permission);
                    }
                    child["permission"] = permission;
                }
            }
            return result;
        }

        private List<DmsFolderDataEntity> ListedChildFolders(int userId, int folderId)
        {
            return GetChildFolderEntities(folderId).Where(f => CanList(userId, f)).ToList();
        }

        private static List<T> Page<T>(List<T> items, int pageNum, int pageSize)
        {
            return pageSize < 1 ? items : items.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
        }
    }
}
