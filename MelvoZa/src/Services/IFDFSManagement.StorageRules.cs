using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// Storage rules. The writes answer the number of the rule written (0: nothing was written).
    /// </summary>
    public partial interface IFDFSManagement
    {
        int CreateStorageRule(string token, EDoc2StorageRule storageRule, out int storageRuleId);

        int UpdateStorageRule(string token, EDoc2StorageRule storageRule);

        int DeleteStorageRule(string token, int storageRuleId);

        int GetStorageRuleById(int storageRuleId, ref EDoc2StorageRule storageRule);

        int GetStorageRuleByStorageRuleType(StorageRuleType storageRuleType, out IList<EDoc2StorageRule> storageRules);
    }
}
