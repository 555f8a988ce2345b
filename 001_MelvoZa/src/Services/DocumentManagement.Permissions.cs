using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// The permissions of folders and files, and their offline permissions.
    /// </summary>
    public partial class DocumentManagement
    {
        public DocPermissionEntry Init_DocPermissionEntry(int entryId, int memberType, int memberId, string memberName, int permission, int startPermMask, int endPermMask, DateTime startTime, DateTime expiredTime)
        {
            throw new NotImplementedException();
        }

        public int SetFolderPermissions(string token, int folderId, List<IDocPermissionEntry> addEntries, List<IDocPermissionEntry> deleteEntries, List<IDocPermissionEntry> updateEntries, bool recursive)
        {
            throw new NotImplementedException();
        }

        public int SetFilePermissions(string token, int fileId, List<IDocPermissionEntry> addEntries, List<IDocPermissionEntry> deleteEntries, List<IDocPermissionEntry> updateEntries, bool recursive)
        {
            throw new NotImplementedException();
        }

        public int GetOfflineAllPerms(string token, string objectType, int objectId, out List<IEDoc2OfflinePerm> perms)
        {
            throw new NotImplementedException();
        }

        public int SetOfflinePerms(string token, string objectType, List<IEDoc2OfflinePerm> addPerms, List<IEDoc2OfflinePerm> deletePerms, List<IEDoc2OfflinePerm> updatePerms)
        {
            throw new NotImplementedException();
        }

        public int GetFolderOfflinePerm(string token, int folderId, out bool offlineEnable)
        {
            throw new NotImplementedException();
        }
    }
}
