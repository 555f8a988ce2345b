using System.Collections.Generic;
using MelvoZa.Region;

namespace MelvoZa.Downloader.Model
{
    /// <summary>
    /// What a download check found: the files and folders to send, where they are stored and who asks.
    /// It is kept in the download cache under RegionHash until the download itself runs.
    /// </summary>
    public class DownLoadCheckResult
    {
        public List<DownloadDocInfo> DownloadDocInfos { get; set; } = new List<DownloadDocInfo>();

        public List<DownloadFolderInfo> DownloadFolderInfos { get; set; } = new List<DownloadFolderInfo>();

        public int RegionId { get; set; }

        public RegionTypes RegionType { get; set; }

        public string RegionUrl { get; set; }

        public string RegionHash { get; set; }

        public long AllfileTotalSize { get; set; }

        /// <summary>
        /// The files go out as one zip.
        /// </summary>
        public bool IsCompressed { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// The token of the signed-in user, for the download messages while another token is impersonated.
        /// </summary>
        public string MsgToken { get; set; }

        public int RequiredPermission { get; set; }

        public bool NeedMessage { get; set; }

        public bool Impersonating { get; set; }

        /// <summary>
        /// How often the check's result was already fetched.
        /// </summary>
        public int GetCount { get; set; }
    }
}
