using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// The permission sets that folder and file permissions are given as (EDoc2Managers.PermCategoryManager). Any
    /// signed-in user reads them; only a system administrator changes them.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The permission types that are set (SetDocPermissionType), in their order: Index is the mask, Level the type.
        /// </summary>
        public int GetDocPermissionTypes(string token, out List<IDocPermissionTypeInfo> permissionTypes)
        {
            int result = CheckToken(token);
            permissionTypes = result != (int)EDocErrorCode.Success ? new List<IDocPermissionTypeInfo>() : _instance.DataProviderManager.DmsDocPermissionTypeDataProvider.Select().OrderBy(t => t.DisplayOrder)
                .Select(t => new IDocPermissionTypeInfo { Index = t.PermissionMask, SortOrder = t.DisplayOrder, Level = t.PermissionType }).ToList();
            return result;
        }

        public int GetPermCategoryList(string token, int categoryType, string language, out List<PermCategory> permCategories)
        {
            permCategories = null;
            int result = CheckToken(token);
            return result == (int)EDocErrorCode.Success ? _instance.EDoc2Managers.PermCategoryManager.GetPermCategoryList(categoryType, language, out permCategories) : result;
        }

        public int CreatePermCategory(string token, int entryType, int perm, int permFolders, int permFiles, int permFileVers, string languageCode, string permName, string permSummary, int permFileAttachs, string strCategory, out int cateId, out int instanceId, out string repeatName)
        {
            cateId = 0;
            instanceId = PermCategoryManager.InstanceId;
            repeatName = string.Empty;
            var category = new DmsPermCategoryDataEntity { EntryType = entryType, Perm = perm, PermFolders = permFolders, PermFiles = permFiles, PermFileVers = permFileVers, PermFileAttachs = permFileAttachs, Category = strCategory };
            int result = CheckAdministrator(token);
            if (result == (int)EDocErrorCode.Success)
            {
                result = _instance.EDoc2Managers.PermCategoryManager.SaveCategory(category, languageCode, permName, permSummary, out repeatName);
                cateId = category.CateId;
            }
            return result;
        }

        public int ChangePermCategory(string token, int instanceId, int cateId, int entryType, int perm, int permFolders, int permFiles, int permFileVers, string languageCode, string permName, string permSummary, int permFileAttachs, string strCategory, ref string repeatName)
        {
            int result = CheckAdministrator(token);
            if (result == (int)EDocErrorCode.Success && _instance.DataProviderManager.DmsPermCategoryDataProvider.SelectFirstOrDefault(c => c.CateId == cateId) == null)
            {
                result = (int)EDocErrorCode.Unsuccessful;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                var category = new DmsPermCategoryDataEntity { CateId = cateId, EntryType = entryType, Perm = perm, PermFolders = permFolders, PermFiles = permFiles, PermFileVers = permFileVers, PermFileAttachs = permFileAttachs, Category = strCategory };
                result = _instance.EDoc2Managers.PermCategoryManager.SaveCategory(category, languageCode, permName, permSummary, out repeatName);
            }
            return result;
        }

        public int DeletePermCategory(string token, int cateId, string languageCode)
        {
            int result = CheckAdministrator(token);
            return result == (int)EDocErrorCode.Success ? _instance.EDoc2Managers.PermCategoryManager.DeleteCategory(cateId, languageCode) : result;
        }

        /// <summary>
        /// Whether a permission on a folder or file is given as the set.
        /// </summary>
        public bool IsPermCateUsing(int cateId)
        {
            return _instance.DataProviderManager.DmsDocPermissionDataProvider.QueryCount(p => p.PermCateId == cateId) > 0;
        }

        public int GetPermissionCateNameAndSummary(string token, int cateId, string language, out string permCateName, out string permCateSummary)
        {
            permCateName = permCateSummary = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                permCateName = _instance.EDoc2Managers.EDoc2StringResourceManager.GetValue(PermCategoryManager.ResourceName(cateId, "name"), language);
                permCateSummary = _instance.EDoc2Managers.EDoc2StringResourceManager.GetValue(PermCategoryManager.ResourceName(cateId, "summary"), language);
            }
            return result;
        }

        private int CheckAdministrator(string token)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            return result == (int)EDocErrorCode.Success && user.Role != UserRole.SystemAdministrator ? EDoc2WebCode.DS_AccessDenyed : result;
        }
    }
}
