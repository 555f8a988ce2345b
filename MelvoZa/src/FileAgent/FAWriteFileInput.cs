using MelvoZa.FDFS;
using MelvoZa.RuleStorageService;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Names a stored file that is about to be written, with its size and checksums.
    /// </summary>
    public class FAWriteFileInput : FAInput
    {
        public FAWriteFileInput(int fileVerId, FileStorageType fileStorageType, RuleStorageResult ruleStorageResult, string fileName, string fileMd5, string headMd5, long fileSize)
            : base(fileVerId, fileStorageType, ruleStorageResult, fileName)
        {
            FileMd5 = fileMd5;
            HeadMd5 = headMd5;
            FileSize = fileSize;
        }

        public FAWriteFileInput(int fileVerId, FileStorageType fileStorageType, RuleStorageResult ruleStorageResult, string fileMd5, string headMd5, long fileSize)
            : this(fileVerId, fileStorageType, ruleStorageResult, null, fileMd5, headMd5, fileSize)
        {
        }

        /// <summary>
        /// The file whose version is written.
        /// </summary>
        public int FileId { get; set; }

        public string FileMd5 { get; set; }

        public string HeadMd5 { get; set; }

        public long FileSize { get; set; }
    }
}
