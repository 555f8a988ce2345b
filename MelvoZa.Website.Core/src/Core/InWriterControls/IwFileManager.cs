using System.IO;
using MelvoZa.Api.Region;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.RuleStorageService;

namespace MelvoZa.Website.Core.InWriterControls
{
    /// <summary>
    /// The files of the InWriter clients: the content of file versions.
    /// </summary>
    public class IwFileManager
    {
        public static IwFileManager Instance { get; } = new IwFileManager();

        /// <summary>
        /// The content of the file version, read from the storage that holds it.
        /// </summary>
        public Stream GetFileStream(int fileVerId)
        {
            WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(null, fileVerId, out RuleStorageResult rule);
            return RegionApi.CreateFileAgent().OpenReadAsync(new FAInput(fileVerId, FileStorageType.FILE_DATA, rule, null)).Result;
        }
    }
}
