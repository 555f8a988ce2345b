using System;

namespace MelvoZa.Website.Model.MobileModels
{
    /// <summary>
    /// 文件信息（移动端），由 MobileCommon 从文件记录或文件对象填写
    /// </summary>
    public class FileModel
    {
        public int FileId { get; set; }
        public string FileName { get; set; }
        public string FileExtName { get; set; }
        public string FilePath { get; set; }
        public string FileRelativePath { get; set; }
        public int ParentFolderId { get; set; }
        public string ParentFolderName { get; set; }
        public int FileType { get; set; }
        public int FileState { get; set; }
        public string FileRemark { get; set; }
        public int SecurityLevelId { get; set; }
        public long FileTotalSize { get; set; }

        public int FileCurVerId { get; set; }
        public string FileCurVerNumStr { get; set; }
        public string FileCurCode { get; set; }
        public string FileCurRemark { get; set; }
        public long FileCurSize { get; set; }
        public int FileLastVerId { get; set; }
        public string FileLastVerNumStr { get; set; }
        public string FileLastVerExtName { get; set; }
        public string FileLastCode { get; set; }
        public string FileLastRemark { get; set; }
        public long FileLastSize { get; set; }

        public int FileCreateType { get; set; }
        public DateTime FileCreateTime { get; set; }
        public int FileCreateOperator { get; set; }
        public string FileCreateOperatorName { get; set; }
        public DateTime FileModifyTime { get; set; }
        public int FileModifyOperator { get; set; }
        public string FileModifyOperatorName { get; set; }
        public DateTime FileArchiveTime { get; set; }
        public int FileArchiveOperator { get; set; }

        /// <summary>
        /// 编辑（签出）文件的用户
        /// </summary>
        public int FileCurrentOperatorId { get; set; }
        public string FileCurrentOperatorName { get; set; }
        public string CurrentOperator { get; set; }

        public bool IsDeleted { get; set; }
        public DateTime? FileDeletedTime { get; set; }
        public string FileDeletedBy { get; set; }

        public int FilePermData { get; set; }
        public bool IsFavorite { get; set; }
        public int CommentCount { get; set; }

        /// <summary>
        /// 快捷方式（文件类型 32）指向的对象：类型 1 为文件夹，其余为文件
        /// </summary>
        public int ShortCutEntryId { get; set; }
        public int ShortCutType { get; set; }
        public string ShortCutEntryName { get; set; }
        public string ShortCutPath { get; set; }
        public string ShortCutNamePath { get; set; }
    }
}
