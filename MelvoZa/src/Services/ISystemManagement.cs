using System.Collections.Generic;
using MelvoZa.Dto.Org;
using MelvoZa.UI;
using System;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.TaskPlan;

namespace MelvoZa.Services
{
    /// <summary>
    /// System settings, strategies and navigation.
    /// </summary>
    public partial interface ISystemManagement
    {
        T GetInstanceCfgValue<T>(string cfgName, T defaultValue);

        string GetRegisterInfo();

        int AddUpgradingStrategy(string token, int distributionType, int strategyType, string versionNumber, string strategyContent, DateTime releaseTime, string remarks, int level);

        int UpdateUpgradingStrategy(string token, string strategyId, int distributionType, int strategyType, string strategyContent, string remarks, int level);

        int GetUpdatedVersionInfo(string token, int clientType, out EDoc2UpdatedVersionInfo version);

        int GetUpdatedVersion(string token, int pageNum, int pageSize, out int totalCount, out List<EDoc2UpdatedVersion> versions);

        int GetUpdatedVersion(string token, int pageNum, int pageSize, int productType, out int totalCount, out List<EDoc2UpdatedVersion> versions);

        int DeleteUpdatedVersionById(string token, string versionId, string version);

        int DeleteUpgradingStrategyById(string token, string strategyId);

        int GetAllUpgradingStrategy(string token, int pageNum, int pageSize, int strategyType, out int totalCount, out List<EDoc2UpgradingStrategy> strategies);

        int GetInstallationlogByStrategyId(string token, string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int vdType, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs);

        int GetClientInstallationlog(string token, string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int type, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs);

        string GetInstanceCfgImage(string cfgName);

        int GetConfigValue(string token, string cfgName, out string cfgValue);

        int SetConfigValue(string token, string cfgName, string cfgValue, bool refresh = false);

        int GetPasswordStrategy(out PasswordStrategy strategy);

        int SetPasswordStrategy(string userId, PasswordStrategy strategy);

        int GetLoginStrategy(out LoginStrategyInfo strategy);

        int SetLoginStrategy(string userId, LoginStrategyInfo strategy);

        int GetAllMainNavigates(string token, out IList<MainNavigateOfList> navigates);

        int AddMainNavigate(string token, MainNavigateInfoOfAdd navigate, out string navId);

        int ChangeMainNavActive(string navId, bool active);

        int SetPermission(string token, string navId, List<MainNavigatePermInfo> permissions, string navType = "main");

        int GetSubNav(int type, string token, out List<ISubNavigation> subNavigations);

        int EditSubNavActivity(string token, int subNavId, int active);

        object GetCacheObject(string cacheName, string key);

        int GetLanguageList(string token, out List<ILanguageInfo> languages);

        int GetInstanceConfig(out InstanceConfigInfo config);

        int SetInstanceArchiveConfig(string token, string serverName, string dbName, string dbUser, string dbPwd);

        bool ExistFavor(string token, string fileId);

        bool ExistFolderFavor(string token, string folderId);

        int GetTemplateListByCategory(string token, string category, out List<ITemplateInfo> templates);

        int GetCreateOrModifyFileByUserId(string token, int pageNum, int pageSize, int userId, bool isCreate, DateTime startTime, DateTime endTime, out int pageCount, out List<IEDoc2File> files);

        int GetCreateOrModifyFolderByUserId(string token, int pageNum, int pageSize, int userId, bool isCreate, DateTime startTime, DateTime endTime, out int pageCount, out List<IEDoc2Folder> folders);

        int AssignFileCreatorOrModifyOperator(string token, int[] fileIds, int newUserId, int oldUserId, bool isCreate, DateTime startTime, DateTime endTime, bool isFullAssign, bool isAssignAllQueryData);

        int AssignFolderCreatorOrModifyOperator(string token, int[] folderIds, int newUserId, int oldUserId, bool isCreate, DateTime startTime, DateTime endTime, bool isFullAssign, bool isAssignAllQueryData);

        int GetFileListInUserPerm(string token, int pageNum, int pageSize, int userId, out int pageCount, out List<IEDoc2File> files);

        int GetFolderListInUserPerm(string token, int pageNum, int pageSize, int userId, out int pageCount, out List<IEDoc2Folder> folders);

        LicenseInfo GetLicenseInfo();

        int GetAllModuleList(string token, int menuId, out List<IModuleMenu> moduleList, out List<IModuleMenu> typeList);

        int GetModuleList(string token, out List<IModuleMenu> moduleList);

        int GetAllMenuConfigList(string token, out List<IMenuConfig> menuConfigList);

        int UpdateMenuConfig(string token, string isShow, string sortNum, string menuId, string moduleId, string type);

        int DeleteMenu(string token, string moduleId, string typeId, string menuId);

        int DeleteMenuItem(string token, string moduleId, string typeId, string menuId);

        int UpdateCustomModuleOrType(string token, string moduleId, string typeId, string menuId);

        int GetMenuConfigTypeList(string token, string modeleType, ref List<IMenuConfig> menuConfigList);

        int GetMenuConfigTypeList(string token, string modeleType, string type, ref List<IMenuConfig> menuConfigList);

        int GetMenuConfigByParent(string parentIds, string typeName, string moduleType, ref List<IMenuConfig> menuConfigList);

        int AddMenuConfig(string token, string command, string icon, string textzhcn, string textzhtw, string texten, string textjp, string type, string perm, string moduleType, int parentId, int isSystem, string menuId, int isShow, int sortNum);

        int GetTaskList(string token, string taskNameLike, ref List<IEDoc2Task> tasks);

        int DeleteLog(DateTime date, int logType);

        int GetPlanByName(string token, string planName, ref IEDoc2Plan plan);

        int GetTashInfo(string token, string planName, ref List<IEDoc2Task> tasks);

        int CreatePlan(string token, DateTime execTime, string planName, int planPeriods, int planSpace, string planConfig, DateTime startDate, DateTime endDate, out int planId);

        int CreateTask(string token, int planId, string taskName, string taskInfo, string taskAssembly);

        int ChangePlan(string token, int planId, DateTime execTime, string planName, int planPeriods, int planSpace, string planConfig, DateTime startDate, DateTime endDate);

        int ChangeTask(string token, int taskId, int planId, string taskName, string taskInfo, string taskAssembly);

        int UndoPlan(string token, string planName);

        int UndoTask(string token, int planId);

        int HandArchiveLoginLog(string token, DateTime date, ref string error);

        int VerifyDbConn(string token, string server, string dataBase, string userId, string pwd, ref bool canConn);

        int GetTemplate(string token, string category, out List<ITemplateInfo> templates);

        int CreateTemplate(string token, string category, string name, string lang, string content);

        int ChangeTemplate(string token, string category, string name, string lang, string content, string newName = null);

        int DeleteTemplate(string token, string category, string name, string lang);

        int GetAllNav(string token, out List<IQuickNavigation> navigations);

        int EditNavActivity(string token, int id);

        int EditNavShow(string token, int id);

        void SetCacheObject(string cacheName, string key, object value, TimeSpan expiration);
    }
}
