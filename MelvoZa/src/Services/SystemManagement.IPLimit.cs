using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The IP limits of folders (table DmsFolderIPLimit).
    /// </summary>
    public partial class SystemManagement
    {
        public int GetFolderIpLimit(int folderId, out List<EDoc2FolderIPLimit> folderIpLimits)
        {
            folderIpLimits = _instance.DataProviderManager.DmsFolderIPLimitDataProvider.Query(l => l.FolderId == folderId)
                .Select(l => new EDoc2FolderIPLimit { id = l.Id, folderId = l.FolderId, userId = l.UserId, IPLimit = l.IPLimit, createTime = l.CreateTime })
                .ToList();
            return 0;
        }

        public int CreateForderIPLimit(int folderId, int userId, string ipLimit)
        {
            _instance.DataProviderManager.DmsFolderIPLimitDataProvider.Insert(new DmsFolderIPLimitDataEntity { FolderId = folderId, UserId = userId, IPLimit = ipLimit, CreateTime = DateTime.Now });
            return 0;
        }

        public int UpdateForderIPLimit(int id, int folderId, int userId, string ipLimit)
        {
            DmsFolderIPLimitDataEntity entity = _instance.DataProviderManager.DmsFolderIPLimitDataProvider.SelectByPrimaryKeys(id);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            entity.FolderId = folderId;
            entity.UserId = userId;
            entity.IPLimit = ipLimit;
            entity.CreateTime = DateTime.Now;
            _instance.DataProviderManager.DmsFolderIPLimitDataProvider.Update(entity);
            return 0;
        }

        public int deleteFolderIPLimit(int id)
        {
            return _instance.DataProviderManager.DmsFolderIPLimitDataProvider.DeleteByPrimaryKeys(id) > 0 ? 0 : (int)EDocErrorCode.Unsuccessful;
        }
    }
}
