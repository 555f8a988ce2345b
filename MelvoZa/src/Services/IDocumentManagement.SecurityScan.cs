using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the security scan and backup engines ask of the files.
    /// </summary>
    public partial interface IDocumentManagement
    {
        bool GetEnableSecurityScan();

        bool CheckSecurityScanAccounts(string account);

        bool CheckSecurityScanAccountsByToken(string token);

        int GetFolderChildrenForSecurityScan(string token, int folderId, string argsXml, out IDocListInfoSecurityScan docList);

        int GetFolderChildrenForFuseBackup(string token, int folderId, string argsXml, out IDocListInfoFuseBackup docList);

        int SecurityScanSetComplete(int fileId, int operatorId, int engine);

        int FuseBackupSetComplete(int fileId, int operatorId, int engine);

        int FuseBackupResetStatus();
    }
}
