using System;
using System.Collections.Generic;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetDocPermissionTypes(string token, out List<IDocPermissionTypeInfo> permissionTypes);

        int CreatePermCategory(string token, int entryType, int perm, int permFolders, int permFiles, int permFileVers, string languageCode, string permName, string permSummary, int permFileAttachs, string strCategory, out int cateId, out int instanceId, out string repeatName);

        int ChangePermCategory(string token, int instanceId, int cateId, int entryType, int perm, int permFolders, int permFiles, int permFileVers, string languageCode, string permName, string permSummary, int permFileAttachs, string strCategory, ref string repeatName);

        int DeletePermCategory(string token, int cateId, string languageCode);

        bool IsPermCateUsing(int cateId);

        int GetPermEntryInfoByUserId(string token, int folderId, int userId, out int perm, out int permFolders, out int permFiles, out int permFileVers, out DateTime beginDate, out DateTime endDate);

        int GetPermEntryInfoByUserId(string token, int folderId, int userId, out int perm, out int permFolders, out int permFiles, out int permFileVers);

        int GetFileUserPermission(int userId, int fileId, ref int permission);

        int GetPermissionCateNameAndSummary(string token, int cateId, string language, out string permCateName, out string permCateSummary);
    }
}
