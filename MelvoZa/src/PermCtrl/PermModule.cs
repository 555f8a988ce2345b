using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// The document permission module of the instance.
    /// </summary>
    public class PermModule
    {
        private readonly IEDoc2Instance instance;

        public PermModule(IEDoc2Instance instance)
        {
            this.instance = instance;
            DocPermCalculator = new DocPermCalculator(instance);
        }

        /// <summary>
        /// The folders and files right below the folder (not deleted), by id, each with the user's permission on it;
        /// by name, descending for sortOrder "desc". None for no folder.
        /// </summary>
        public void UserAssignmentGetChildrenDocPerm(IEDoc2Folder folder, int userId, string folderSortField, string fileSortField, string sortOrder, out Dictionary<int, int> folders, out Dictionary<int, int> files)
        {
            bool desc = sortOrder == "desc";
            int parentId = folder?.FolderId ?? -1;
            var childFolders = instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.ParentFolderId == parentId && !f.IsDeleted);
            folders = (desc ? childFolders.OrderByDescending(f => f.FolderName) : childFolders.OrderBy(f => f.FolderName))
                .ToDictionary(f => f.FolderId, f => DocPermCalculator.CalculateFolderPerm(f.FolderId, f.FolderPath, f.FolderCreateOperator, userId));
            var childFiles = instance.DataProviderManager.DmsFileDataProvider.Query(f => f.ParentFolderId == parentId && !f.IsDeleted);
            files = new Dictionary<int, int>();
            foreach (var file in desc ? childFiles.OrderByDescending(f => f.FileName) : childFiles.OrderBy(f => f.FileName))
            {
                int permission = 0;
                instance.DocumentManagement.GetFileUserPermission(userId, file.FileId, ref permission);
                files[file.FileId] = permission;
            }
        }

        /// <summary>
        /// Works out the users' permissions on folders and files.
        /// </summary>
        public IDocPermCalculator DocPermCalculator { get; private set; }
    }
}
