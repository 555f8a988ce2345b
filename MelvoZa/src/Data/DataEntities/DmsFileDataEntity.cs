using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A file of the document store: its folder, its current (last finished) version and its state
    /// (EDoc2FileStatus). FilePath is its folder's path.
    /// </summary>
    public class DmsFileDataEntity
    {
        [Key]
        public int FileId { get; set; }

        public string FileName { get; set; }

        public string FileExtName { get; set; }

        public string FilePath { get; set; }

        public int ParentFolderId { get; set; }

        public int FileState { get; set; }

        public int FileCurVerId { get; set; }

        public int FileLastVerId { get; set; }

        public long FileCurSize { get; set; }

        public string FileRemark { get; set; }

        public DateTime FileCreateTime { get; set; }

        public int FileCreateOperator { get; set; }

        public DateTime FileModifyTime { get; set; }

        public int FileModifyOperator { get; set; }

        public int SecurityLevelId { get; set; }

        public string FileCode { get; set; }

        public DateTime? FileEffectiveTime { get; set; }

        public DateTime? FileExpirationTime { get; set; }

        public int FileType { get; set; }

        public bool IsDeleted { get; set; }

        public bool? FileCipherText { get; set; }

        public DateTime? FileDeleteTime { get; set; }

        public int? FileDeleteOperator { get; set; }

        public string FileDeleteOperatorName { get; set; }

        /// <summary>
        /// The user who holds the file locked or in its audit (0 when nobody does), and that user's name.
        /// </summary>
        public int FileCurrentOperatorId { get; set; }

        public string FileCurrentOperatorName { get; set; }

        /// <summary>
        /// 1: the file is kept offline (under its offline permissions), 2 (or 0): it is not.
        /// </summary>
        public int FileOfflineState { get; set; }
    }
}
