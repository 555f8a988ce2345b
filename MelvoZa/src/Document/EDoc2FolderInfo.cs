using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A folder as the website's folder views show it: its own columns plus the reader's permission and choices.
    /// </summary>
    public class EDoc2FolderInfo
    {
        public enum FolderTypeEnum
        {
            FdPublicFolder = 1
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Code { get; set; }

        public int FolderType { get; set; }

        public int State { get; set; }

        public int ParentFolderId { get; set; }

        public string ParentFolderName { get; set; }

        public long Size { get; set; }

        public long AlertSize { get; set; }

        public long MaxFolderSize { get; set; }

        public long MaxFileSize { get; set; }

        public string ForbiddenFileExtensions { get; set; }

        public DateTime CreateTime { get; set; }

        public int CreatorId { get; set; }

        public string CreatorName { get; set; }

        public DateTime ModifyTime { get; set; }

        public int EditorId { get; set; }

        public string EditorName { get; set; }

        public int SecurityLevel { get; set; }

        public int ChildFolderCount { get; set; }

        public int ChildFileCount { get; set; }

        public bool NeedDownloadDesc { get; set; }

        public string Remark { get; set; }

        public int Permission { get; set; }

        public int UploadType { get; set; }

        public bool isfavorite { get; set; }
    }
}
