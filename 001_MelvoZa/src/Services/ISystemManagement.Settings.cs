namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int SetInstanceConfig(string token, InstanceConfigInfo config);

        int SetUpdateConfigValue(string token, string cfgName, string cfgValue, bool refresh = false);

        int GetFolderIpLimit(int folderId, out System.Collections.Generic.List<Document.EDoc2FolderIPLimit> folderIpLimits);

        int CreateForderIPLimit(int folderId, int userId, string ipLimit);

        int UpdateForderIPLimit(int id, int folderId, int userId, string ipLimit);

        int deleteFolderIPLimit(int id);

        int UpdateLicense(string token, string signature, ref Dto.LicenseInfo licenseInfo);
    }
}
