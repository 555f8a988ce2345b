using System;
using System.Collections.Generic;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The operations on existing files: their columns in the lists, rename, move, copy, delete.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The files directly in the folder, as the lists show them.
        /// </summary>
        private List<Dictionary<string, object>> ChildFileDicts(int folderId)
        {
            return new List<Dictionary<string, object>>();
        }

        private int MoveFiles(int[] fileIds, DmsFolderDataEntity target, int operatorId, string operatorName)
        {
            if (fileIds == null || fileIds.Length == 0)
            {
                return (int)Common.EDocErrorCode.Success;
            }
            throw new NotImplementedException();
        }

        private int CopyFiles(int[] fileIds, DmsFolderDataEntity target, UserInfo user)
        {
            if (fileIds == null || fileIds.Length == 0)
            {
                return (int)Common.EDocErrorCode.Success;
            }
            throw new NotImplementedException();
        }

        public int DeleteFile(string token, int fileId, bool toRecycleBin, string reason, string remark)
        {
            throw new NotImplementedException();
        }

        public int RenameFile(string token, int fileId, string newName, string newRemark)
        {
            throw new NotImplementedException();
        }

        public int ExistsFile(string token, int folderId, string fileName, bool recursive, out IEDoc2File file)
        {
            throw new NotImplementedException();
        }

        public int GetFileUserPermission(string token, int fileId, out int permission)
        {
            throw new NotImplementedException();
        }
    }
}
