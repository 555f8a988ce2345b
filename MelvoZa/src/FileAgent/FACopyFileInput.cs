using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Names a stored file that is copied to another file version.
    /// </summary>
    public class FACopyFileInput : FAInput
    {
        public FACopyFileInput(int fileVerId, int targetFileVerId, FileStorageType fileStorageType, RuleStorageResult ruleStorageResult)
            : base(fileVerId, fileStorageType, ruleStorageResult, null)
        {
            TargetFileVerId = targetFileVerId;
        }

        public int TargetFileVerId { get; set; }
    }
}
