using System.Collections.Generic;

namespace MelvoZa.Downloader.Model
{
    /// <summary>
    /// The check result of a download that sends each file on its own.
    /// </summary>
    public class MergeDownLoadCheckResult
    {
        public List<MergeDownloadDocInfo> DownloadDocInfos { get; set; } = new List<MergeDownloadDocInfo>();
    }
}
