namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// Size and child counts of one folder; the Curr counts cover only visible entries, so they can
    /// be lower than ChildFiles and ChildFolders.
    /// </summary>
    public class FolderSizeChildResultInfo : ResultInfo
    {
        /// <summary>
        /// 文件夹内文件总大小
        /// </summary>
        public long FolderSize { get; set; }
        /// <summary>
        /// 文件夹中子文件数
        /// </summary>
        public int ChildFiles { get; set; }
        /// <summary>
        /// 文件夹中子文件夹数
        /// </summary>
        public int ChildFolders { get; set; }
        /// <summary>
        /// 文件夹中可见的文件个数、对应操作中的所有文件（begine filecurr）
        /// </summary>
        public int ChildFileCurr { get; set; }
        /// <summary>
        /// 文件夹中可见的文件夹个数、对应操作中的所有文件（begine filecurr）
        /// </summary>
        public int ChildFolderCurr { get; set; }
    }
}
