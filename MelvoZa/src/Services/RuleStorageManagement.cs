using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Region;
using MelvoZa.Rule;
using MelvoZa.Rule.Parser.Expression.Evaluator;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Services
{
    public class RuleStorageManagement : EDoc2ServiceBase, IRuleStorageManagement, IBaseManagement
    {
        /// <summary>
        /// The storage new files of the region go to: the region's first storage. A region without storage
        /// gets the code DmsError.
        /// </summary>
        public int GetRegionStorageRuleResult(int regionId, long fileSize, FileStorageType fileStorageType, out RegionStorageRuleResult storageRule)
        {
            RegionStorageDataEntity storage = _instance.DataProviderManager.RegionStorageDataProvider
                .Query(s => s.RegionId == regionId)
                .OrderBy(s => s.StorageId)
                .FirstOrDefault();
            if (storage == null)
            {
                storageRule = new RegionStorageRuleResult { RuleStorageCode = RuleStorageCode.DmsError };
                return (int)EDocErrorCode.Unsuccessful;
            }
            storageRule = new RegionStorageRuleResult
            {
                RuleStorageCode = RuleStorageCode.Success,
                StoragePlatform = (StoragePlatform)storage.StoragePlatform,
                StorageId = storage.StorageId
            };
            return (int)EDocErrorCode.Success;
        }

        public int GetDownloadRuleResult(string token, int fileVerId, out RuleStorageResult ruleStorageResult)
        {
            return GetDownloadRuleResult(token, new List<int> { fileVerId }, out ruleStorageResult);
        }

        /// <summary>
        /// Where the file versions are read from: this region, and the storage of the region that holds the
        /// (first) version, else the region's first storage.
        /// </summary>
        /// <summary>
        /// Where the version is read from, for a region: every region's storages are on this machine.
        /// </summary>
        public int GetDownloadRuleResult(string token, int fileVerId, int regionId, out RuleStorageResult ruleStorageResult)
        {
            return GetDownloadRuleResult(token, fileVerId, out ruleStorageResult);
        }

        public int GetDownloadRuleResult(string token, List<int> fileVerIds, out RuleStorageResult ruleStorageResult)
        {
            IEDoc2Region region = GetClientRegion(token);
            RegionStorageRuleResult storageRule;
            int nResult = GetRegionStorageRuleResult(region.RegionId, 0, FileStorageType.FILE_DATA, out storageRule);
            EDoc2FileStorageInfo storedFile;
            if (fileVerIds.Count > 0 && _instance.FDFSManagement.GetFileStorageInfo(fileVerIds[0], region.RegionId, out storedFile) == (int)EDocErrorCode.Success)
            {
                storageRule.StorageId = storedFile.StorageId;
                storageRule.StoragePlatform = storedFile.StoragePlatform;
            }
            ruleStorageResult = ToRuleStorageResult(region, storageRule, nResult);
            return nResult;
        }

        /// <summary>
        /// The storage a file uploaded into the folder goes to: the storage of the first applied storage rule
        /// (in rule order) whose conditions hold for the user, the folder and the file, else the region's first
        /// storage.
        /// </summary>
        public int GetUploadRuleResult(string token, int folderId, int fileId, long fileSize, bool isUpdate, int masterFileId, out RuleStorageResult ruleStorageResult)
        {
            IEDoc2Region region = GetClientRegion(token);
            RegionStorageRuleResult storageRule;
            int nResult = GetRegionStorageRuleResult(region.RegionId, fileSize, FileStorageType.FILE_DATA, out storageRule);
            object[] inputs = GetRuleInputs(token, folderId, fileSize, isUpdate);
            IList<EDoc2StorageRule> storageRules;
            _instance.FDFSManagement.GetStorageRuleByStorageRuleType(StorageRuleType.StorageManagement, out storageRules);
            foreach (EDoc2StorageRule rule in storageRules.Where(r => r.IsApply && r.Rule != null && r.Rule.RuleType == EDoc2RuleType.Storage))
            {
                int storageId;
                RegionStorageDataEntity storage = int.TryParse(rule.Rule.RuleValue, out storageId)
                    ? _instance.DataProviderManager.RegionStorageDataProvider.SelectByPrimaryKeys(storageId)
                    : null;
                if (storage != null && storage.RegionId == region.RegionId && _instance.RuleManagement.EvaluateRule(rule.RuleId, inputs))
                {
                    storageRule = new RegionStorageRuleResult
                    {
                        RuleStorageCode = RuleStorageCode.Success,
                        StoragePlatform = (StoragePlatform)storage.StoragePlatform,
                        StorageId = storage.StorageId
                    };
                    nResult = (int)EDocErrorCode.Success;
                    break;
                }
            }
            ruleStorageResult = ToRuleStorageResult(region, storageRule, nResult);
            return nResult;
        }

        /// <summary>
        /// The region of the client the token was signed in from: the region one of whose address segments holds
        /// the client's address, else this server's region.
        /// </summary>
        private IEDoc2Region GetClientRegion(string token)
        {
            SignedInUserModel signedIn = string.IsNullOrEmpty(token) ? null : _instance.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            int regionId = signedIn == null ? 0 : _instance.RegionIpSegmentManagement.GetRegionIdByIp(signedIn.ClientIP);
            IEDoc2Region region;
            if (regionId == 0 || _instance.RegionManagement.GetRegionById(regionId, out region) != (int)EDocErrorCode.Success)
            {
                return RegionConfig.CurrentRegion;
            }
            return region;
        }

        /// <summary>
        /// The objects storage rules are evaluated against: the token's user (with the departments of the
        /// user's main department and positions), the folder (its path of ids) and the file.
        /// </summary>
        private object[] GetRuleInputs(string token, int folderId, long fileSize, bool isUpdate)
        {
            var data = _instance.DataProviderManager;
            UserModel user = data.UserDataProvider.SelectByPrimaryKeys(_instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token));
            var departmentIds = new HashSet<int>();
            if (user != null)
            {
                var departmentKeys = new HashSet<string> { user.MainDepartmentId };
                foreach (UserPositionModel userPosition in data.UserPositionDataProvider.Query(p => p.UserId == user.ID))
                {
                    PositionModel position = data.PositionDataProvider.SelectFirstOrDefault(p => p.ID == userPosition.PositionId);
                    if (position != null)
                    {
                        departmentKeys.Add(position.DepartmentId);
                    }
                }
                departmentIds.UnionWith(data.DepartmentDataProvider.Select().Where(d => departmentKeys.Contains(d.ID)).Select(d => d.IdentityId));
            }
            DmsFolderDataEntity folder = data.DmsFolderDataProvider.SelectByPrimaryKeys(folderId);
            return new object[]
            {
                new UserInput(user?.IdentityId ?? 0, user?.Account, departmentIds),
                new FolderInput(folderId, folder?.FolderName, folder?.FolderPath),
                new FileInput(fileSize, isUpdate)
            };
        }

        private static RuleStorageResult ToRuleStorageResult(IEDoc2Region region, RegionStorageRuleResult storageRule, int nResult)
        {
            return new RuleStorageResult
            {
                RuleStorageCode = storageRule.RuleStorageCode,
                DmsErrorCode = nResult,
                RegionId = region.RegionId,
                RegionType = region.RegionType,
                RegionUrl = region.TSAP,
                StoragePlatform = storageRule.StoragePlatform,
                StorageId = storageRule.StorageId
            };
        }
    }
}
