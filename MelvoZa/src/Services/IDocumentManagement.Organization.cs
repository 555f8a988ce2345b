using System;
using System.Collections.Generic;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folders, files and permissions of a user that the organisation hands over or counts when the user leaves.
    /// </summary>
    public partial interface IDocumentManagement
    {
        void UpdateAllFolderAndFileUserNameByUserId(int userIdentityId, string userName);

        int GetUserObjPermByUserId(int userId);

        int GetFileAndFolderPermissionCount(int userId);

        int RemovePermissionsByUserId(string token, int userId, int newUserId);

        int GetPermCategoryList(string token, int categoryType, string language, out List<PermCategory> permCategories);

        int Delete(string token, int[] folderIds, int[] fileIds, bool recursive, bool purge, bool ignoreLock, string remark);

        int MoveIgnorePerm(string token, int operatorId, string operatorName, int[] folderIds, int[] fileIds, int targetFolderId, bool recursive, bool keepPermission);

        IDocPermissionEntry Init_DocPermissionEntry(int entryId, int memberType, int memberId, string memberName, int perm, int permFolders, int permFiles, DateTime startTime, DateTime endTime);

        int SetFolderPermissions(string token, int folderId, List<IDocPermissionEntry> addEntries, List<IDocPermissionEntry> deleteEntries, List<IDocPermissionEntry> updateEntries, bool recursive);

        int GetTeamChildrenById(int userId, int teamType, string sortField, bool sortDesc, int pageSize, int pageNum, out int totalCount, out List<TeamInfo> teams);

        string GetActualFolderPath(string folderPath);

        int UndoCreateInVerByfile(string token, int fileId);
    }
}
