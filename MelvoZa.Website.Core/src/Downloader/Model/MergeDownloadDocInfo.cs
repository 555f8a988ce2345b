using MelvoZa.Region;

namespace MelvoZa.Downloader.Model
{
    /// <summary>
    /// A file of a download that sends each file on its own, with its own region and download key.
    /// </summary>
    public class MergeDownloadDocInfo : DownloadDocInfo
    {
        /// <summary>
        /// The check's result code for this file (0 when it may be downloaded).
        /// </summary>
        public int nResult { get; set; }

        public int RegionId { get; set; }

        public RegionTypes RegionType { get; set; }

        public string RegionUrl { get; set; }

        public string RegionHash { get; set; }

        public bool IsIntranet { get; set; }

        public bool NeedMessage { get; set; }

        public int RequiredPermission { get; set; }

        /// <summary>
        /// The file's path in its object storage.
        /// </summary>
        public string ObjectId { get; set; }
    }
}
