/*
 * Pairs one folder id with the lock records for its files and folders; the list has no default and
 * may be null.
 */
using System.Collections.Generic;
using MelvoZa.Core.Document;


namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class FolderLockList
    {
        /// <summary>
        /// 文件夹Id
        /// </summary>
        public int folderId { get; set; }
        /// <summary>
        /// 文件文件夹锁定人
        /// </summary>
        public List<FileVdLock> fileVdLock { get; set; }
    }
}
