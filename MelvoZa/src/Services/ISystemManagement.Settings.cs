using System.Collections.Generic;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int SetInstanceConfig(string token, InstanceConfigInfo config);

        int SetUpdateConfigValue(string token, string cfgName, string cfgValue, bool refresh = false);

        int GetFolderIpLimit(int folderId, out List<Document.EDoc2FolderIPLimit> folderIpLimits);

        int CreateForderIPLimit(int folderId, int userId, string ipLimit);

        int UpdateForderIPLimit(int id, int folderId, int userId, string ipLimit);

        int deleteFolderIPLimit(int id);

        int GetAppSubNav(string token, ref List<UI.ISubNavigation> subNavigations);

        int GetVdSubNav(string token, int navType, out List<UI.ISubNavigation> subNavigations);

        int GetSubNavOne(string token, int id, ref UI.ISubNavigation subNavigation);

        int AddAppNavigate(string token, UI.ISubNavigation subNavigation, out int subKey);

        int UpdateByPrimaryKeys(string token, UI.ISubNavigation subNavigation, int id);

        int UpdateSubNavigation(string token, int id, UI.ISubNavigation subNavigation);

        int DeleteAppNav(string token, int id);

        int EditSubNavShow(string token, int id);

        int EditSubNavSort(string token, int sort1, int sort2, string direct, int navType);

        int EditNavSort(string token, int sort1, int sort2, string direct);

        int GetInfoBar(string token, out List<UI.IInfoBar> infoBars);

        int GetInfoBarMould(string token, out List<UI.IInfobarmoduleData> modules);

        int GetInfoEntity(string token, out List<UI.IInfobarentityData> entities);

        int AddInfoBar(string token, UI.IInfoBar infoBar);

        int UpdateInfoBar(string token, UI.IInfoBar infoBar);

        int DelInfoBar(string token, int id);

        int EditInfoBarShow(string token, int id);

        int EditInfoBarSort(string token, int sort1, int sort2, string direct);

        int UpdateLicense(string token, string signature, ref Dto.LicenseInfo licenseInfo);
    }
}
