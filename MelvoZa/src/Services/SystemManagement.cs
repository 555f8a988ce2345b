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
    /// "LoginStrategyInfo": not "loginStrategy", which the settings' own LoginStrategy would overwrite when they are
    /// saved, the names being compared without case).
    /// </summary>
    public partial class SystemManagement : EDoc2ServiceBase, ISystemManagement, IBaseManagement
    {
        private const string PasswordStrategyName = "passwordStrategy";
        private const string LoginStrategyName = "LoginStrategyInfo";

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

        /// <summary>
        /// What SetCacheObject keeps in the cache of that name under the key (null when it is missing or expired).
        /// </summary>
        public object GetCacheObject(string cacheName, string key)
        {
            return new Common.Cache.EDoc2CacheManager(cacheName, true)[key];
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
            new Common.Cache.EDoc2CacheManager(cacheName, true).Add(key, value, new Common.Cache.CacheDependency.ExpirationCacheDependency(DateTime.Now.Add(expiration)));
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

        /// <summary>
        /// Adds an upgrading strategy of the client kind (strategyType) for its released version.
        /// </summary>
        public int AddUpgradingStrategy(string token, int distributionType, int strategyType, string versionNumber, string strategyContent, DateTime releaseTime, string remarks, int level)
        {
            _instance.DataProviderManager.UpgradingStrategyDataProvider.Insert(new DmsUpgradingStrategyDataEntity
            {
                Strategyid = Guid.NewGuid().ToString("N"), DistributionType = distributionType, StrategyType = strategyType, Version = versionNumber,
                StrategyContent = strategyContent, ReleaseTime = releaseTime, Remarks = remarks, Level = level
            });
            return (int)CommonRetCode.OK;
        }

        /// <summary>
        /// Changes how the strategy is pushed, its content, remarks and level; UNKNOWNERROR when there is none such.
        /// </summary>
        public int UpdateUpgradingStrategy(string token, string strategyId, int distributionType, int strategyType, string strategyContent, string remarks, int level)
        {
            var provider = _instance.DataProviderManager.UpgradingStrategyDataProvider;
            DmsUpgradingStrategyDataEntity entity = provider.SelectByPrimaryKeys(strategyId);
            if (entity == null)
            {
                return (int)CommonRetCode.UNKNOWNERROR;
            }
            entity.DistributionType = distributionType;
            entity.StrategyType = strategyType;
            entity.StrategyContent = strategyContent;
            entity.Remarks = remarks;
            entity.Level = level;
            provider.Update(entity);
            return (int)CommonRetCode.OK;
        }

        /// <summary>
        /// One page of the released versions of every client kind.
        /// </summary>
        public int GetUpdatedVersion(string token, int pageNum, int pageSize, out int totalCount, out List<EDoc2UpdatedVersion> versions)
        {
            return GetUpdatedVersion(token, pageNum, pageSize, 0, out totalCount, out versions);
        }

        /// <summary>
        /// One page (pageNum from 1) of the released versions of the client kind (0: of every kind), the newest first.
        /// </summary>
        public int GetUpdatedVersion(string token, int pageNum, int pageSize, int productType, out int totalCount, out List<EDoc2UpdatedVersion> versions)
        {
            var found = _instance.DataProviderManager.UpdatedVersionDataProvider.Query(v => productType == 0 || v.ClientType == productType).OrderByDescending(v => v.ReleaseTime).ToList();
            totalCount = found.Count;
            versions = found.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize)
                .Select(v => new EDoc2UpdatedVersion { VersionId = v.VersionId, ClientType = v.ClientType, VersionNumber = v.VersionNumber, ReleaseTime = v.ReleaseTime, Remarks = v.Remarks, FileName = v.FileName })
                .ToList();
            return (int)CommonRetCode.OK;
        }

        /// <summary>
        /// Deletes the released version; UNKNOWNERROR when there is none such.
        /// </summary>
        public int DeleteUpdatedVersionById(string token, string versionId, string version)
        {
            return _instance.DataProviderManager.UpdatedVersionDataProvider.DeleteByPrimaryKeys(versionId) == 1 ? (int)CommonRetCode.OK : (int)CommonRetCode.UNKNOWNERROR;
        }

        /// <summary>
        /// Deletes the upgrading strategy; UNKNOWNERROR when there is none such.
        /// </summary>
        public int DeleteUpgradingStrategyById(string token, string strategyId)
        {
            return _instance.DataProviderManager.UpgradingStrategyDataProvider.DeleteByPrimaryKeys(strategyId) == 1 ? (int)CommonRetCode.OK : (int)CommonRetCode.UNKNOWNERROR;
        }

        /// <summary>
        /// One page (pageNum from 1) of the upgrading strategies of the client kind, the newest release first.
        /// </summary>
        public int GetAllUpgradingStrategy(string token, int pageNum, int pageSize, int strategyType, out int totalCount, out List<EDoc2UpgradingStrategy> strategies)
        {
            GetUpgradingStrategyByType(token, strategyType, out List<EDoc2UpgradingStrategy> all);
            totalCount = all.Count;
            strategies = all.OrderByDescending(st => st.ReleaseTime).Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            return (int)CommonRetCode.OK;
        }

        /// <summary>
        /// One page (pageNum from 1) of the installations of the strategy's upgrade, newest first, by the client kind
        /// (productType, 0 any), the address and account they hold, the state (empty any), the time and the version.
        /// </summary>
        private int GetInstallationlogs(string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int productType, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs)
        {
            DmsUpgradingStrategyDataEntity strategy = _instance.DataProviderManager.UpgradingStrategyDataProvider.SelectByPrimaryKeys(strategyId ?? string.Empty);
            bool anyState = !int.TryParse(state, out int updateState);
            var found = _instance.DataProviderManager.Dms_installationLogDataProvider.Query(l => l.Strategyid == strategyId && l.UpdateTime >= optTimeStart && l.UpdateTime <= optTimeEnd)
                .Where(l => (productType == 0 || l.ProductType == productType) && (anyState || l.UpdateState == updateState)
                    && (l.IpAddress ?? string.Empty).Contains(ipAddress ?? string.Empty) && (l.User_account ?? string.Empty).Contains(userAccount ?? string.Empty)
                    && (string.IsNullOrEmpty(version) || (strategy != null && strategy.Version == version)))
                .OrderByDescending(l => l.UpdateTime).ToList();
            totalCount = found.Count;
            logs = found.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(l => new EDoc2Installationlog
            {
                Installid = l.Installid, Strategyid = l.Strategyid, ProductType = l.ProductType, User_account = l.User_account, IpAddress = l.IpAddress,
                UpdateTime = l.UpdateTime, UpdateState = l.UpdateState, Remarks = l.Remarks, Version = strategy?.Version
            }).ToList();
            return (int)CommonRetCode.OK;
        }

        public int GetInstallationlogByStrategyId(string token, string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int vdType, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs)
        {
            return GetInstallationlogs(ipAddress, version, optTimeStart, optTimeEnd, state, userAccount, strategyId, vdType, pageNum, pageSize, out totalCount, out logs);
        }

        public int GetClientInstallationlog(string token, string ipAddress, string version, DateTime optTimeStart, DateTime optTimeEnd, string state, string userAccount, string strategyId, int type, int pageNum, int pageSize, out int totalCount, out List<EDoc2Installationlog> logs)
        {
            return GetInstallationlogs(ipAddress, version, optTimeStart, optTimeEnd, state, userAccount, strategyId, type, pageNum, pageSize, out totalCount, out logs);
        }
    }
}
