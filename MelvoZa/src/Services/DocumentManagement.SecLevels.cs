using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// The security levels kept (table DmsSecLevel), by degree.
        /// </summary>
        public int GetSecLevelList(ref List<SecLevel> secLevels)
        {
            secLevels = _instance.DataProviderManager.DmsSecLevelDataProvider.Select().OrderBy(l => l.SecLevelDegree)
                .Select(l => new SecLevel { SecLevelId = l.SecLevelId, SecLevelName = l.SecLevelName, SecLevelDegree = l.SecLevelDegree }).ToList();
            return (int)Common.EDocErrorCode.Success;
        }

        public int GetSecLevelList(string token, out List<SecLevel> secLevels)
        {
            secLevels = null;
            return GetSecLevelList(ref secLevels);
        }

        /// <summary>
        /// Adds a security level; InvalidArgument for an empty name or a name another level has.
        /// </summary>
        public int CreateSecLevel(string token, SecLevel level, out int secLevelId)
        {
            secLevelId = 0;
            if (string.IsNullOrWhiteSpace(level.SecLevelName) || _instance.DataProviderManager.DmsSecLevelDataProvider.QueryCount(l => l.SecLevelName == level.SecLevelName) > 0)
            {
                return (int)Common.EDocErrorCode.InvalidArgument;
            }
            secLevelId = Convert.ToInt32(_instance.DataProviderManager.DmsSecLevelDataProvider.Insert(new DmsSecLevelDataEntity { SecLevelName = level.SecLevelName, SecLevelDegree = level.SecLevelDegree }));
            return (int)Common.EDocErrorCode.Success;
        }

        /// <summary>
        /// Changes the name and degree of the level; InvalidArgument for a level that does not exist, an empty name or a
        /// name another level has.
        /// </summary>
        public int ModifySecLevel(string token, SecLevel level)
        {
            var provider = _instance.DataProviderManager.DmsSecLevelDataProvider;
            DmsSecLevelDataEntity entity = provider.SelectByPrimaryKeys(level.SecLevelId);
            if (entity == null || string.IsNullOrWhiteSpace(level.SecLevelName) || provider.QueryCount(l => l.SecLevelName == level.SecLevelName && l.SecLevelId != level.SecLevelId) > 0)
            {
                return (int)Common.EDocErrorCode.InvalidArgument;
            }
            entity.SecLevelName = level.SecLevelName;
            entity.SecLevelDegree = level.SecLevelDegree;
            provider.Update(entity);
            return (int)Common.EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the level; InvalidArgument for one that does not exist.
        /// </summary>
        public int DeleteSecLevel(string token, int secLevelId)
        {
            return _instance.DataProviderManager.DmsSecLevelDataProvider.DeleteByPrimaryKeys(secLevelId) == 1 ? (int)Common.EDocErrorCode.Success : (int)Common.EDocErrorCode.InvalidArgument;
        }

        /// <summary>
        /// The security level (InvalidArgument and null for none).
        /// </summary>
        public int GetSecLevelById(string token, int secLevelId, out SecLevel secLevel)
        {
            DmsSecLevelDataEntity level = _instance.DataProviderManager.DmsSecLevelDataProvider.SelectByPrimaryKeys(secLevelId);
            secLevel = level == null ? null : new SecLevel { SecLevelId = level.SecLevelId, SecLevelName = level.SecLevelName, SecLevelDegree = level.SecLevelDegree };
            return level == null ? (int)Common.EDocErrorCode.InvalidArgument : (int)Common.EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether the folder is set to a security level (its own, or one of a security category).
        /// </summary>
        public bool IsSecurityFolder(string token, int folderId)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            int folderType = (int)EDoc2AccessType.Folder;
            return folder != null && (folder.SecurityLevelId > 0 || _instance.DataProviderManager.DmsSecEntryDataProvider.QueryCount(e => e.EntryType == folderType && e.EntryId == folderId && e.EntryLevel > 0) > 0);
        }
    }
}
