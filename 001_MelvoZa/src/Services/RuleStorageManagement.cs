using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.FDFS;
using MelvoZa.Region;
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
        /// Where an uploaded file (or new version) is written: like a download, this region and its storage.
        /// </summary>
        public int GetUploadRuleResult(string token, int folderId, int fileId, long fileSize, bool isUpdate, int masterFileId, out RuleStorageResult ruleStorageResult)
        {
            return GetDownloadRuleResult(token, new List<int>(), out ruleStorageResult);
        }

        /// <summary>
        /// Where the file versions are read from: this region and its storage.
        /// </summary>
        public int GetDownloadRuleResult(string token, List<int> fileVerIds, out RuleStorageResult ruleStorageResult)
        {
            IEDoc2Region region = RegionConfig.CurrentRegion;
            RegionStorageRuleResult storageRule;
            int nResult = GetRegionStorageRuleResult(region.RegionId, 0, FileStorageType.FILE_DATA, out storageRule);
            ruleStorageResult = new RuleStorageResult
            {
                RuleStorageCode = storageRule.RuleStorageCode,
                DmsErrorCode = nResult,
                RegionId = region.RegionId,
                RegionType = region.RegionType,
                RegionUrl = region.TSAP,
                StoragePlatform = storageRule.StoragePlatform,
                StorageId = storageRule.StorageId
            };
            return nResult;
        }
    }
}
