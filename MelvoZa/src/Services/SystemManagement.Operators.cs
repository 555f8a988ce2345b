using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The files and folders a user created or last changed, and their handing over to another user.
    /// </summary>
    public partial class SystemManagement
    {
        /// <summary>
        /// A page (pageNum from 1) of the files the user created (isCreate) or last changed within the times.
        /// </summary>
        public int GetCreateOrModifyFileByUserId(string token, int pageNum, int pageSize, int userId, bool isCreate, DateTime startTime, DateTime endTime, out int pageCount, out List<IEDoc2File> files)
        {
            List<DmsFileDataEntity> found = FilesOf(userId, isCreate, startTime, endTime);
            pageCount = PageCountOf(found.Count, pageSize);
            files = new List<IEDoc2File>();
            foreach (DmsFileDataEntity entity in found.Skip(Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize))
            {
                _instance.DocumentManagement.GetFileById(entity.FileId, out IEDoc2File file);
                files.Add(file);
            }
            return 0;
        }

        /// <summary>
        /// A page (pageNum from 1) of the folders the user created (isCreate) or last changed within the times.
        /// </summary>
        public int GetCreateOrModifyFolderByUserId(string token, int pageNum, int pageSize, int userId, bool isCreate, DateTime startTime, DateTime endTime, out int pageCount, out List<IEDoc2Folder> folders)
        {
            List<DmsFolderDataEntity> found = FoldersOf(userId, isCreate, startTime, endTime);
            pageCount = PageCountOf(found.Count, pageSize);
            folders = new List<IEDoc2Folder>();
            foreach (DmsFolderDataEntity entity in found.Skip(Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize))
            {
                _instance.DocumentManagement.GetFolderById(entity.FolderId, out IEDoc2Folder folder);
                folders.Add(folder);
            }
            return 0;
        }

        /// <summary>
        /// Makes newUserId the creator (isCreate) or last changer, in place of oldUserId, of the files fileIds, or of
        /// all the files the query finds (isAssignAllQueryData); isFullAssign hands over both roles.
        /// </summary>
        public int AssignFileCreatorOrModifyOperator(string token, int[] fileIds, int newUserId, int oldUserId, bool isCreate, DateTime startTime, DateTime endTime, bool isFullAssign, bool isAssignAllQueryData)
        {
            var provider = _instance.DataProviderManager.DmsFileDataProvider;
            IEnumerable<DmsFileDataEntity> files = isAssignAllQueryData ? FilesOf(oldUserId, isCreate, startTime, endTime) : fileIds.Select(id => provider.SelectByPrimaryKeys(id)).Where(f => f != null);
            foreach (DmsFileDataEntity file in files)
            {
                if ((isCreate || isFullAssign) && file.FileCreateOperator == oldUserId)
                {
                    file.FileCreateOperator = newUserId;
                }
                if ((!isCreate || isFullAssign) && file.FileModifyOperator == oldUserId)
                {
                    file.FileModifyOperator = newUserId;
                }
                provider.Update(file);
            }
            return 0;
        }

        /// <summary>
        /// As AssignFileCreatorOrModifyOperator, for folders.
        /// </summary>
        public int AssignFolderCreatorOrModifyOperator(string token, int[] folderIds, int newUserId, int oldUserId, bool isCreate, DateTime startTime, DateTime endTime, bool isFullAssign, bool isAssignAllQueryData)
        {
            var provider = _instance.DataProviderManager.DmsFolderDataProvider;
            IEnumerable<DmsFolderDataEntity> folders = isAssignAllQueryData ? FoldersOf(oldUserId, isCreate, startTime, endTime) : folderIds.Select(id => provider.SelectByPrimaryKeys(id)).Where(f => f != null);
            foreach (DmsFolderDataEntity folder in folders)
            {
                if ((isCreate || isFullAssign) && folder.FolderCreateOperator == oldUserId)
                {
                    folder.FolderCreateOperator = newUserId;
                }
                if ((!isCreate || isFullAssign) && folder.FolderModifyOperator == oldUserId)
                {
                    folder.FolderModifyOperator = newUserId;
                }
                provider.Update(folder);
            }
            return 0;
        }

        private List<DmsFileDataEntity> FilesOf(int userId, bool isCreate, DateTime startTime, DateTime endTime)
        {
            IList<DmsFileDataEntity> files = isCreate
                ? _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileCreateOperator == userId && f.FileCreateTime >= startTime && f.FileCreateTime <= endTime)
                : _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileModifyOperator == userId && f.FileModifyTime >= startTime && f.FileModifyTime <= endTime);
            return files.OrderBy(f => f.FileId).ToList();
        }

        private List<DmsFolderDataEntity> FoldersOf(int userId, bool isCreate, DateTime startTime, DateTime endTime)
        {
            IList<DmsFolderDataEntity> folders = isCreate
                ? _instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted && f.FolderCreateOperator == userId && f.FolderCreateTime >= startTime && f.FolderCreateTime <= endTime)
                : _instance.DataProviderManager.DmsFolderDataProvider.Query(f => !f.IsDeleted && f.FolderModifyOperator == userId && f.FolderModifyTime >= startTime && f.FolderModifyTime <= endTime);
            return folders.OrderBy(f => f.FolderId).ToList();
        }

        private static int PageCountOf(int count, int pageSize)
        {
            return pageSize <= 0 ? 1 : (count + pageSize - 1) / pageSize;
        }
    }
}
