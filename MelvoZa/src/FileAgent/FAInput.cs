using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Names a stored file: the file version, the kind of file, the storage the rule chose and the file name.
    /// </summary>
    public class FAInput
    {
        public FAInput(int fileVerId, FileStorageType fileStorageType, RuleStorageResult ruleStorageResult, string fileName)
        {
            FileVerId = fileVerId;
            FileStorageType = fileStorageType;
            RuleStorageResult = ruleStorageResult;
            FileName = fileName;
        }

        public FAInput(int fileVerId, FileStorageType fileStorageType, RuleStorageResult ruleStorageResult)
            : this(fileVerId, fileStorageType, ruleStorageResult, null)
        {
        }

        public FAInput(int fileVerId, FileStorageType fileStorageType, RuleStorageResult ruleStorageResult, string fileName, bool fileCipherText, bool isHistoryStorage)
            : this(fileVerId, fileStorageType, ruleStorageResult, fileName)
        {
            FileCipherText = fileCipherText;
            IsHistoryStorage = isHistoryStorage;
        }

        public bool FileCipherText { get; set; }

        public bool IsHistoryStorage { get; set; }

        public int FileVerId { get; set; }

        public FileStorageType FileStorageType { get; set; }

        public RuleStorageResult RuleStorageResult { get; set; }

        public string FileName { get; set; }
    }
}
