using System;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        public bool GetEnableSecurityScan()
        {
            return _instance.InstanceConfiguration.EnableSecurityScan;
        }

        /// <summary>
        /// Whether the account is one of the security scan accounts (setting SecurityScanAccounts, a comma list).
        /// </summary>
        public bool CheckSecurityScanAccounts(string account)
        {
            return !string.IsNullOrEmpty(account) && (_instance.InstanceConfiguration.SecurityScanAccounts ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries).Any(a => a.Trim() == account);
        }

        /// <summary>
        /// Whether the token's signed-in user is one of the security scan accounts.
        /// </summary>
        public bool CheckSecurityScanAccountsByToken(string token)
        {
            return CheckSecurityScanAccounts(_instance.EDoc2Managers.SignedInUserManager.GetSignedInUserLoginName(token));
        }

        public int GetFolderChildrenForSecurityScan(string token, int folderId, string argsXml, out IDocListInfoSecurityScan docList)
        {
            int result = GetFolderChildren(token, folderId, 0, argsXml, out IDocListInfo list);
            docList = list == null ? null : new IDocListInfoSecurityScan { FoldersInfo = list.FoldersInfo, FilesInfo = list.FilesInfo, Settings = list.Settings };
            return result;
        }

        public int GetFolderChildrenForFuseBackup(string token, int folderId, string argsXml, out IDocListInfoFuseBackup docList)
        {
            int result = GetFolderChildren(token, folderId, 0, argsXml, out IDocListInfo list);
            docList = list == null ? null : new IDocListInfoFuseBackup { FoldersInfo = list.FoldersInfo, FilesInfo = list.FilesInfo, Settings = list.Settings };
            return result;
        }

        /// <summary>
        /// Records that the engine scanned the file and found it clean.
        /// </summary>
        public int SecurityScanSetComplete(int fileId, int operatorId, int engine)
        {
            return _instance.FileIsolatedManagement.PostAntivirusResult(new[] { new AntivirusResult { FileId = fileId, Status = 0, Reason = string.Empty, FileCheckTime = DateTime.Now } });
        }

        /// <summary>
        /// Records that the backup engine backed the file up.
        /// </summary>
        public int FuseBackupSetComplete(int fileId, int operatorId, int engine)
        {
            var backups = _instance.DataProviderManager.DmsFileFuseBackupDataProvider;
            var backup = new DmsFileFuseBackupDataEntity { FileId = fileId, OperatorId = operatorId, Engine = engine, CompleteTime = DateTime.Now };
            if (backups.SelectByPrimaryKeys(fileId) == null)
            {
                backups.Insert(backup);
            }
            else
            {
                backups.Update(backup);
            }
            return 0;
        }

        /// <summary>
        /// Forgets every backup, so that the backup engine backs each file up again.
        /// </summary>
        public int FuseBackupResetStatus()
        {
            _instance.DataProviderManager.DmsFileFuseBackupDataProvider.UpdateBYHQL("delete from DmsFileFuseBackupDataEntity", null);
            return 0;
        }
    }
}
