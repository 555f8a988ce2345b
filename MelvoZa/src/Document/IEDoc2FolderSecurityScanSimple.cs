using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A top folder as a security scan engine sees it.
    /// </summary>
    public class IEDoc2FolderSecurityScanSimple
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public long FolderSize { get; set; }

        public DateTime FolderCreateTime { get; set; }

        public DateTime FolderModifyTime { get; set; }
    }
}
