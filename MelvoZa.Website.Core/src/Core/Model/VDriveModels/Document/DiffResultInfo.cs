using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// Incremental sync reply. DiffTime and EndDiffTime bound the window, and the change lists hold
    /// untyped entries.
    /// </summary>
    public class DiffResultInfo : ResultInfo
    {
        /// <summary>
        ///     数量
        /// </summary>
        public int Count { set; get; }

        /// <summary>
        ///     开始时间
        /// </summary>
        public string DiffTime { set; get; }

        /// <summary>
        ///     结束时间
        /// </summary>
        public string EndDiffTime { set; get; }

        /// <summary>
        ///     文件夹下的子文件数量
        /// </summary>
        public int FolderChildFilesCount { get; set; }

        /// <summary>
        ///     文件夹下的子文件夹数量
        /// </summary>
        public int FolderChildFoldersCount { set; get; }

        /// <summary>
        ///     独立变化的文件夹列表
        /// </summary>
        public IList<object> ChangeFolderList { set; get; }

        /// <summary>
        ///     独立编号的文件列表
        /// </summary>
        public IList<object> ChangeFileList { set; get; }
    }
}
