using System.Collections.Generic;
using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Services
{
    /// <summary>
    /// Which storage a file version goes to or is read from.
    /// </summary>
    public interface IRuleStorageManagement
    {
        int GetRegionStorageRuleResult(int regionId, long fileSize, FileStorageType fileStorageType, out RegionStorageRuleResult storageRule);

        int GetDownloadRuleResult(string token, int fileVerId, out RuleStorageResult ruleStorageResult);

        int GetDownloadRuleResult(string token, int fileVerId, int regionId, out RuleStorageResult ruleStorageResult);

        int GetUploadRuleResult(string token, int folderId, int fileId, long fileSize, bool isUpdate, int masterFileId, out RuleStorageResult ruleStorageResult);

        int GetDownloadRuleResult(string token, List<int> fileVerIds, out RuleStorageResult ruleStorageResult);
    }
}
