using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// The document permission module of the instance.
    /// </summary>
    public class PermModule
    {
        public PermModule(IEDoc2Instance instance)
        {
            DocPermCalculator = new DocPermCalculator(instance);
        }

        /// <summary>
        /// The folders and files below the folder that the user has rights on, by id.
        /// </summary>
        public void UserAssignmentGetChildrenDocPerm(IEDoc2Folder folder, int userId, string folderSortField, string fileSortField, string sortOrder, out Dictionary<int, int> folders, out Dictionary<int, int> files)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Works out the users' permissions on folders and files.
        /// </summary>
        public IDocPermCalculator DocPermCalculator { get; private set; }
    }
}
