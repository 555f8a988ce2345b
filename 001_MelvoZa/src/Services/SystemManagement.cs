using System;
using System.Collections.Generic;
using System.Globalization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.UI;
using Newtonsoft.Json;
using System.Linq;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.TaskPlan;

namespace MelvoZa.Services
{
    /// <summary>
    /// System settings, strategies and navigation. The settings of the instance are name/value rows of table
    /// DmsInstanceCfg; the password and login strategies are kept there as JSON (names "passwordStrategy" and
    /// "loginStrategy").
    /// </summary>
    public partial class SystemManagement : EDoc2ServiceBase, ISystemManagement, IBaseManagement
    {
        private const string PasswordStrategyName = "passwordStrategy";
        private const string LoginStrategyName = "loginStrategy";

        /// <summary>
        /// The setting converted to T; defaultValue when it is missing or empty.
        /// </summary>
        public T GetInstanceCfgValue<T>(string cfgName, T defaultValue)
        {
            DmsInstanceCfgDataEntity entity = _instance.DataProviderManager.DmsInstanceCfgDataProvider.SelectByPrimaryKeys(cfgName);
            if (entity == null || string.IsNullOrEmpty(entity.CfgValue))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(entity.CfgValue, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The image setting (its address or data URL); empty when it is not set.
        /// </summary>
        public string GetInstanceCfgImage(string cfgName)
        {
            return GetInstanceCfgValue(cfgName, string.Empty);
        }

        /// <summary>
        /// The setting's text (null when missing); returns 0.
        /// </summary>
        public int GetConfigValue(string token, string cfgName, out string cfgValue)
        {
            cfgValue = GetInstanceCfgValue<string>(cfgName, null);
            return 0;
        }

        /// <summary>
        /// Writes the setting; returns 0. Settings are read from the table on each call, so refresh changes nothing.
        /// </summary>
        public int SetConfigValue(string token, string cfgName, string cfgValue, bool refresh = false)
        {
            var provider = _instance.DataProviderManager.DmsInstanceCfgDataProvider;
            DmsInstanceCfgDataEntity entity = provider.SelectByPrimaryKeys(cfgName);
            if (entity == null)
            {
                provider.Insert(new DmsInstanceCfgDataEntity { CfgName = cfgName, CfgValue = cfgValue });
            }
            else
            {
                entity.CfgValue = cfgValue;
                provider.Update(entity);
            }
            return 0;
        }

        /// <summary>
        /// The password strategy; a strategy with no rules when none has been set. Returns 0.
        /// </summary>
        public int GetPasswordStrategy(out PasswordStrategy strategy)
        {
            string json = GetInstanceCfgValue<string>(PasswordStrategyName, null);
            strategy = json == null ? new PasswordStrategy() : JsonConvert.DeserializeObject<PasswordStrategy>(json);
            return 0;
        }

        public int SetPasswordStrategy(string userId, PasswordStrategy strategy)
        {
            return SetConfigValue(null, PasswordStrategyName, JsonConvert.SerializeObject(strategy));
        }

        /// <summary>
        /// The login strategy; a strategy with no rules when none has been set. Returns 0.
        /// </summary>
        public int GetLoginStrategy(out LoginStrategyInfo strategy)
        {
            string json = GetInstanceCfgValue<string>(LoginStrategyName, null);
            strategy = json == null ? new LoginStrategyInfo() : JsonConvert.DeserializeObject<LoginStrategyInfo>(json);
            return 0;
        }

        public int SetLoginStrategy(string userId, LoginStrategyInfo strategy)
        {
            return SetConfigValue(null, LoginStrategyName, JsonConvert.SerializeObject(strategy));
        }

        public int GetAllMainNavigates(string token, out IList<MainNavigateOfList> navigates)
        {
            throw new NotImplementedException();
        }

        public int AddMainNavigate(string token, MainNavigateInfoOfAdd navigate, out string navId)
        {
            throw new NotImplementedException();
        }

        public int ChangeMainNavActive(string navId, bool active)
        {
            throw new NotImplementedException();
        }

        public int SetPermission(string token, string navId, List<MainNavigatePermInfo> permissions, string navType = "main")
        {
            throw new NotImplementedException();
        }

        public object GetCacheObject(string cacheName, string key)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The languages the installation offers.
        /// </summary>
        public int GetLanguageList(string token, out List<ILanguageInfo> languages)
        {
            languages = _instance.DataProviderManager.DmsLanguageDataProvider.Select().Cast<ILanguageInfo>().ToList();
            return 0;
        }


        /// <summary>
        /// One page (from 1) of the files that the user (by number) is given a permission on, and how many pages there are.
        /// </summary>
        public int GetFileListInUserPerm(string token, int pageNum, int pageSize, int userId, out int pageCount, out List<IEDoc2File> files)
        {
            files = PageOfGrantedEntries(EDoc2AccessType.File, pageNum, pageSize, userId, out pageCount)
                .Select(id => { _instance.DocumentManagement.GetFileById(id, out IEDoc2File file); return file; }).Where(f => f != null).ToList();
            return 0;
        }

        /// <summary>
        /// One page (from 1) of the folders that the user (by number) is given a permission on, and how many pages there are.
        /// </summary>
        public int GetFolderListInUserPerm(string token, int pageNum, int pageSize, int userId, out int pageCount, out List<IEDoc2Folder> folders)
        {
            folders = PageOfGrantedEntries(EDoc2AccessType.Folder, pageNum, pageSize, userId, out pageCount)
                .Select(id => { _instance.DocumentManagement.GetFolderById(id, out IEDoc2Folder folder); return folder; }).Where(f => f != null).ToList();
            return 0;
        }

        private List<int> PageOfGrantedEntries(EDoc2AccessType entryType, int pageNum, int pageSize, int userId, out int pageCount)
        {
            List<int> ids = _instance.DataProviderManager.DmsDocPermissionDataProvider
                .Query(p => p.EntryType == (int)entryType && p.MemberType == (int)OrgType.User && p.MemberId == userId)
                .Select(p => p.EntryId).Distinct().OrderBy(id => id).ToList();
            pageSize = Math.Max(1, pageSize);
            pageCount = (ids.Count + pageSize - 1) / pageSize;
            return ids.Skip((Math.Max(1, pageNum) - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// The instance's licence.
        /// </summary>
        public LicenseInfo GetLicenseInfo()
        {
            return _instance.License;
        }

        public void SetCacheObject(string cacheName, string key, object value, TimeSpan expiration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The text of this installation's register file, which an activation request sends: its instance name
        /// and machine code, as JSON.
        /// </summary>
        public string GetRegisterInfo()
        {
            LicenseInfo license = GetLicenseInfo();
            return JsonConvert.SerializeObject(new { license?.InstanceName, license?.MachineCode });
        }

        public int AddUpgradingStrategy(string token, int distributionType, int strategyType, string versionNumber, string strategyContent, DateTime releaseTime, string remarks, int level)
        {
            throw new NotImplementedException();
        }

        public int UpdateUpgradingStrategy(string token, string strategyId, int distributionType, int strategyType, string strategyContent, string remarks, int level)
        {
            throw new NotImplementedException();
        }

        public int GetUpdatedVersionInfo(string token, int clientType, out EDoc2UpdatedVersionInfo version)
        {
            throw new NotImplementedException();
        }

        public int GetUpdatedVersion(string token, int pageNum, int pageSize, out int totalCount, out List<EDoc2UpdatedVersion> versions)
        {
            throw new NotImplementedException();
        }

        public int GetUpdatedVersion(string token, int pageNum, int pageSize, int productType, out int totalCount, out List<EDoc2UpdatedVersion> versions)
        {
            throw new NotImplementedException();
        }

        public int DeleteUpdatedVersionById(string token, string versionId, string version)
        {
            throw new NotImplementedException();
        }

        public int DeleteUpgradingStrategyById(string token, string strategyId)
        {
            throw new NotImplementedException();
        }

        public int GetAllUpgradingStrategy(string token, int pageNum, int pageSize, int strategyType, out int totalCount, out List<EDoc2UpgradingStrategy> strategies)
        {
            throw new NotImplementedException();
        }

        public int GetInstallationlogByStrategyId(string token, string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int vdType, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs)
        {
            throw new NotImplementedException();
        }

        public int GetClientInstallationlog(string token, string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int type, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs)
        {
            throw new NotImplementedException();
        }
    }
}
