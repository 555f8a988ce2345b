using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.RuleStorageService
{
    /// <summary>
    /// The rule result of a download of several files: where each file version is stored.
    /// </summary>
    public class ZipDownRuleStorageResult : RuleStorageResult
    {
        public List<EDoc2FileStorageInfo> ZipEDoc2FileStorageInfo { get; set; } = new List<EDoc2FileStorageInfo>();
    }
}
