namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// 所有顶级文件夹
    /// </summary>
    public class TopFolder
    {
        /// <summary>
        /// 顶级文件夹Id
        /// </summary>
        public int FolderId { get; set; }
        /// <summary>
        /// Size limit of this top folder, held as long like FolderSize so the two compare directly.
        /// </summary>
        public long FolderMaxFolderSize { get; set; }
        /// <summary>
        /// 文件的总大小
        /// </summary>
        public long FolderSize { get; set; }
        /// <summary>
        /// 文件夹权限
        /// </summary>
        public int FolderPermData { get; set; }
    }
}
