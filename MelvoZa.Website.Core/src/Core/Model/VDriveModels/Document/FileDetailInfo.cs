/*
 * Data shapes for files, with no logic of their own. FileDetailInfo is the per-file record that
 * DocListInfo.ParseFileEntity fills from a dictionary, and FileListResultInfo wraps a list of them
 * with the shared result code and message. FileResultInfo repeats most of the same fields flat on
 * a ResultInfo and adds permission, deletion, tag, favorite, security level and validity times.
 * FileType describes how one extension is shown and handled.
 */
using System;
using MelvoZa.Document;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class FileDetailInfo
    {
        public int FileId { get; set; }

        public string FileName { get; set; }

        public int ParentFolderId { get; set; }

        /// <summary>
        /// Filled by ParseFileEntity from Path.GetExtension of FileName, so it keeps the leading
        /// dot, e.g. ".pdf".
        /// </summary>
        public string FileExtName { get; set; }

        public string FileCurVerNumStr { get; set; }

        /// <summary>
        /// Read from the "curSize" key, whereas FileLastSize comes from "size".
        /// </summary>
        public long FileCurSize { get; set; }

        public string FileCurCode { get; set; }

        public string FileCurRemark { get; set; }

        public int FileCurVerId { get; set; }

        public int FileCurrentOperatorId { get; set; }

        public string FileCurrentOperatorName { get; set; }

        /// <summary>
        /// Non-nullable, so a missing "createTime" becomes DateTime.MinValue through GetValue
        /// rather than null.
        /// </summary>
        public DateTime FileCreateTime { get; set; }

        public int FileCreateOperator { get; set; }

        public string FileCreateOperatorName { get; set; }

        public int FileCreateType { get; set; }

        /// <summary>
        /// ParseFileEntity does not set this, so parsed entries carry DateTime.MinValue here.
        /// </summary>
        public DateTime FileArchiveTime { get; set; }

        public int FileArchiveOperator { get; set; }

        public string FileLastCode { get; set; }

        public string FileLastRemark { get; set; }

        public long FileLastSize { get; set; }

        public string FileLastVerExtName { get; set; }

        public int FileLastVerId { get; set; }

        public string FileLastVerName { get; set; }

        public string FileLastVerNumStr { get; set; }

        public int FileModifyOperator { get; set; }

        public string FileModifyOperatorName { get; set; }

        public DateTime FileModifyTime { get; set; }

        public int FileState { get; set; }

        public long FileTotalSize { get; set; }

        public int FileType { get; set; }

        /// <summary>
        /// Integer permission value read from the "permission" key and stored as is.
        /// </summary>
        public int FilePermData { get; set; }
    }

    /// <summary>
    /// Pairs the shared result code and message with a list of FileDetailInfo records.
    /// </summary>
    public class FileListResultInfo : ResultInfo
    {
        public System.Collections.Generic.List<FileDetailInfo> FileList { get; set; }
    }

    /// <summary>
    /// Standalone single-file result that repeats FileDetailInfo's fields rather than deriving from
    /// it, so a field added there must also be added here if needed.
    /// </summary>
    public class FileResultInfo : ResultInfo
    {
        public int FileId { get; set; }

        public string FileName { get; set; }

        public int ParentFolderId { get; set; }

        public string FileExtName { get; set; }

        public string FileCurVerNumStr { get; set; }

        public long FileCurSize { get; set; }

        public string FileCurCode { get; set; }

        public string FileCurRemark { get; set; }

        public string FileRemark { get; set; }

        public int FileCurrentOperatorId { get; set; }

        public string FileCurrentOperatorName { get; set; }

        public DateTime FileCreateTime { get; set; }

        public int FileCreateOperator { get; set; }

        public string FileCreateOperatorName { get; set; }

        public int FileCreateType { get; set; }

        public DateTime FileArchiveTime { get; set; }

        public int FileArchiveOperator { get; set; }

        public string FileLastCode { get; set; }

        public string FileLastRemark { get; set; }

        public long FileLastSize { get; set; }

        public string FileLastVerExtName { get; set; }

        public int FileLastVerId { get; set; }

        public string FileLastVerName { get; set; }

        public string FileLastVerNumStr { get; set; }

        public int FileModifyOperator { get; set; }

        public string FileModifyOperatorName { get; set; }

        public DateTime FileModifyTime { get; set; }

        public int FileState { get; set; }

        public long FileTotalSize { get; set; }

        public int FileType { get; set; }

        /// <summary>
        ///     文件夹权限
        /// </summary>
        public int Permission { get; set; }

        /// <summary>
        ///     是否已删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Unlike the nullable times on DocumentInfo, these two are plain DateTime, so an unset
        /// value reads as DateTime.MinValue.
        /// </summary>
        public DateTime FileEffectiveTime { get; set; }

        public DateTime FileExpirationTime { get; set; }

        public string ParentFolderName { get; set; }

        public int SecurityLevelId { get; set; }

        public string SecurityLevelName { get; set; }

        public string FileTagContent { get; set; }

        public int FavoriteId { get; set; }

        public long EncryptFileSize { get; set; }

        public string EditTime { get; set; }
    }

    /// <summary>
    /// Shares its name with the int FileType properties above. Inside those classes the simple name
    /// FileType means the property, so refer to this class by its full name there.
    /// </summary>
    public class FileType
    {
        public string ExtensionName { get; set; }

        public string IconType { get; set; }

        public bool CustomIcon { get; set; }

        public string Remark { get; set; }

        public string ContentType { get; set; }

        public bool CanExtEdit { get; set; }

        public FileTypeState State { get; set; }
    }
}
