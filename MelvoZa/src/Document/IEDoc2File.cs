using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A file of the document store.
    /// </summary>
    public class IEDoc2File
    {
        /// <summary>
        /// The permission of the user a list is made for on the file's folder.
        /// </summary>
        public int currentUserPerm { get; set; }

        public int FileId { get; set; }

        public string FileName { get; set; }

        public string FileExtName { get; set; }

        public string FilePath { get; set; }

        public int ParentFolderId { get; set; }

        public int FileState { get; set; }

        public int IndexState { get; set; }

        public long FileTotalSize { get; set; }

        public int FileCurVerId { get; set; }

        public string FileCurVerNumStr { get; set; }

        public long FileCurSize { get; set; }

        public string FileCurRemark { get; set; }

        public string FileCurCode { get; set; }

        public int FileLastVerId { get; set; }

        public string FileLastVerNumStr { get; set; }

        public long FileLastSize { get; set; }

        public string FileRemark { get; set; }

        public DateTime FileCreateTime { get; set; }

        public int FileCreateOperator { get; set; }

        public string FileCreateOperatorName { get; set; }

        public DateTime FileModifyTime { get; set; }

        public int FileModifyOperator { get; set; }

        public string FileModifyOperatorName { get; set; }

        public int SecurityLevelId { get; set; }

        public string SecurityLevelName { get; set; }

        public int FileType { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? FileEffectiveTime { get; set; }

        public DateTime? FileExpirationTime { get; set; }

        public int FileCurrentOperatorId { get; set; }

        public string FileCurrentOperatorName { get; set; }

        public int IncId { get; set; }

        public DateTime FileArchiveTime { get; set; }

        public int FileArchiveOperator { get; set; }

        public bool FileCipherText { get; set; }

        public string FileLastVerExtName { get; set; }

        public DateTime? FileDeleteTime { get; set; }

        public string FileDeleteOperatorName { get; set; }

        /// <summary>
        /// When the file went into the recycle bin (FileDeleteTime; MinValue when it is not there).
        /// </summary>
        public DateTime FilePurgeTime
        {
            get { return FileDeleteTime ?? DateTime.MinValue; }
        }

        public string FilePurgeOperatorName
        {
            get { return FileDeleteOperatorName; }
        }

        public string FileLastVerName { get; set; }

        public int FileCreateType { get; set; }

        public string FileLastCode { get; set; }

        public string FileLastRemark { get; set; }
    }
}
