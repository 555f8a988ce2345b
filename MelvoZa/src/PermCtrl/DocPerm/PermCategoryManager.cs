using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// The document permission sets (DmsPermCategory), with their names and summaries in each language kept as
    /// string resources.
    /// </summary>
    public class PermCategoryManager
    {
        /// <summary>
        /// The number of this build's one instance, in the names of the sets' string resources.
        /// </summary>
        public const int InstanceId = 1;

        private readonly IEDoc2Instance instance;

        public PermCategoryManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public static string ResourceName(int cateId, string part)
        {
            return string.Format("dms_permCate_{0}_{1}_{2}", InstanceId, cateId, part);
        }

        /// <summary>
        /// The sets for folders (type 1) or files (2), named in the language.
        /// </summary>
        public int GetPermCategoryList(int type, string language, out List<PermCategory> permCategories)
        {
            GetPermCategoryList(language, out permCategories);
            permCategories = permCategories.Where(c => c.EntryType == type).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Every set, named in the language.
        /// </summary>
        public int GetPermCategoryList(string language, out List<PermCategory> permCategories)
        {
            EDoc2StringResourceManager resources = instance.EDoc2Managers.EDoc2StringResourceManager;
            permCategories = instance.DataProviderManager.DmsPermCategoryDataProvider.Select().OrderBy(c => c.CateId).Select(c => new PermCategory
            {
                CateId = c.CateId, EntryType = c.EntryType, Perm = c.Perm, PermFolders = c.PermFolders, PermFiles = c.PermFiles, PermFileVers = c.PermFileVers, PermFileAttachs = c.PermFileAttachs,
                Name = resources.GetValue(ResourceName(c.CateId, "name"), language), Summary = resources.GetValue(ResourceName(c.CateId, "summary"), language), Language = language
            }).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The sets a team's members are given on its folder: the folder sets.
        /// </summary>
        public int GetTeamPermCategoryList(string language, out List<PermCategory> permCategories)
        {
            return GetPermCategoryList((int)Document.EDoc2AccessType.Folder, language, out permCategories);
        }

        /// <summary>
        /// Makes (cateId 0) or changes the set and its name and summary in the language. An empty name is refused
        /// (InvalidArgument); so is the name of another set of its type in the language (DuplicatedObject, the name
        /// in repeatName).
        /// </summary>
        public int SaveCategory(DmsPermCategoryDataEntity category, string languageCode, string name, string summary, out string repeatName)
        {
            repeatName = string.Empty;
            if (string.IsNullOrWhiteSpace(name))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            GetPermCategoryList(category.EntryType, languageCode, out List<PermCategory> others);
            if (others.Any(c => c.CateId != category.CateId && string.Equals(c.Name, name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                repeatName = name.Trim();
                return (int)EDocErrorCode.DuplicatedObject;
            }
            if (category.CateId == 0)
            {
                category.CateId = Convert.ToInt32(instance.DataProviderManager.DmsPermCategoryDataProvider.Insert(category));
            }
            else
            {
                instance.DataProviderManager.DmsPermCategoryDataProvider.Update(category);
            }
            instance.EDoc2Managers.EDoc2StringResourceManager.SetValue(ResourceName(category.CateId, "name"), languageCode, name.Trim());
            instance.EDoc2Managers.EDoc2StringResourceManager.SetValue(ResourceName(category.CateId, "summary"), languageCode, summary);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Removes the set's name and summary in the language; the set goes with its last name.
        /// </summary>
        public int DeleteCategory(int cateId, string languageCode)
        {
            DmsPermCategoryDataEntity category = instance.DataProviderManager.DmsPermCategoryDataProvider.SelectFirstOrDefault(c => c.CateId == cateId);
            if (category == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            EDoc2StringResourceManager resources = instance.EDoc2Managers.EDoc2StringResourceManager;
            resources.SetValue(ResourceName(cateId, "name"), languageCode, null);
            resources.SetValue(ResourceName(cateId, "summary"), languageCode, null);
            if (resources.GetValue(ResourceName(cateId, "name"), languageCode) == null)
            {
                instance.DataProviderManager.DmsPermCategoryDataProvider.Delete(category);
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
