using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Security;

namespace MelvoZa.Services
{
    public partial class SecurityManagement : EDoc2ServiceBase, ISecurityManagement, IBaseManagement
    {
        /// <summary>
        /// The folder's strategy (table DmsFolderSecurityStrategy); a folder without one has a strategy that is off.
        /// </summary>
        public int GetFolderSecurityStrategy(string token, int folderId, out FolderSecurityStrategy strategy)
        {
            DmsFolderSecurityStrategyDataEntity e = _instance.DataProviderManager.DmsFolderSecurityStrategyDataProvider.SelectByPrimaryKeys(folderId);
            strategy = new FolderSecurityStrategy { FolderId = folderId };
            if (e != null)
            {
                strategy.Enabled = e.Enabled;
                strategy.EncryptSvrFile = e.EncryptSvrFile;
                strategy.MustOnline = e.MustOnline;
                strategy.CiphertextOutwardPolicy = e.CiphertextOutwardPolicy;
                strategy.StartTime = e.StartTime;
                strategy.ExpiredTime = e.ExpiredTime;
                strategy.ValidateType = (ValidateType)e.ValidateType;
                strategy.IpRange = e.IpRange;
                strategy.MacAddress = e.MacAddress;
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sets (adds or replaces) the folder's strategy; DS_FolderNotFound for a folder that does not exist.
        /// </summary>
        public int SetFolderSecurityStrategy(string token, int folderId, FolderSecurityStrategy strategy)
        {
            _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            var provider = _instance.DataProviderManager.DmsFolderSecurityStrategyDataProvider;
            DmsFolderSecurityStrategyDataEntity e = provider.SelectByPrimaryKeys(folderId);
            bool isNew = e == null;
            e = e ?? new DmsFolderSecurityStrategyDataEntity { FolderId = folderId };
            e.Enabled = strategy.Enabled;
            e.EncryptSvrFile = strategy.EncryptSvrFile;
            e.MustOnline = strategy.MustOnline;
            e.CiphertextOutwardPolicy = strategy.CiphertextOutwardPolicy;
            e.StartTime = strategy.StartTime;
            e.ExpiredTime = strategy.ExpiredTime;
            e.ValidateType = (int)strategy.ValidateType;
            e.IpRange = strategy.IpRange;
            e.MacAddress = strategy.MacAddress;
            if (isNew)
            {
                provider.Insert(e);
            }
            else
            {
                provider.Update(e);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A file follows the strategy of the folder it is in; DS_FileNotFound for a file that does not exist.
        /// </summary>
        public int GetFileSecurityStrategy(string token, int fileId, out SecurityStrategy strategy)
        {
            strategy = null;
            _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            int result = GetFolderSecurityStrategy(token, file.ParentFolderId, out FolderSecurityStrategy folderStrategy);
            strategy = folderStrategy;
            return result;
        }
    }
}
