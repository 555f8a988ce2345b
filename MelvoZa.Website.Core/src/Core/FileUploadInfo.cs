using MelvoZa.FileAgent;

namespace MelvoZa.Website.Core
{
    /// <summary>
    /// A part of a file upload as its JSON names it: the stored file it writes to.
    /// </summary>
    public class FileUploadInfo
    {
        public FAInput FAInput { get; set; }
    }

    /// <summary>
    /// A part of the upload of a file's new version.
    /// </summary>
    public class FileUpdateInfo : FileUploadInfo
    {
    }

    /// <summary>
    /// The state of an upload that UploadProgress reports.
    /// </summary>
    public enum UploadStatus
    {
    }
}
