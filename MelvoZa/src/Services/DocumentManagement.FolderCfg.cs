using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// The folder's setting of the kind; Unsuccessful when the folder has none.
        /// </summary>
        public int GetFolderCfgById(string token, int folderId, int cfgKind, ref string cfgValue)
        {
            DmsFolderCfgDataEntity entity = _instance.DataProviderManager.FolderCfgDataProvider.SelectFirstOrDefault(c => c.FolderId == folderId && c.CfgKind == cfgKind);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            cfgValue = entity.CfgValue;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sets (adds or replaces) the folder's setting of the kind.
        /// </summary>
        public int SetFolderCfg(string token, int folderId, int cfgKind, string cfgValue)
        {
            var provider = _instance.DataProviderManager.FolderCfgDataProvider;
            DmsFolderCfgDataEntity entity = provider.SelectFirstOrDefault(c => c.FolderId == folderId && c.CfgKind == cfgKind);
            if (entity == null)
            {
                provider.Insert(new DmsFolderCfgDataEntity { FolderId = folderId, CfgKind = cfgKind, CfgValue = cfgValue });
            }
            else
            {
                entity.CfgValue = cfgValue;
                provider.Update(entity);
            }
            return (int)EDocErrorCode.Success;
        }

        public int DeleteFoderCfgById(string token, int folderId, int cfgKind)
        {
            var provider = _instance.DataProviderManager.FolderCfgDataProvider;
            foreach (DmsFolderCfgDataEntity entity in provider.Query(c => c.FolderId == folderId && c.CfgKind == cfgKind))
            {
                provider.Delete(entity);
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
