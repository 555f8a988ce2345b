using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A version of a file: its number (major.minor), size and state (EDoc2FileStatus: uploading until its
    /// content is written). Its content is stored by the file agent under its id.
    /// </summary>
    public class DmsFileVerDataEntity
    {
        [Key]
        public int FileVerId { get; set; }

        public int FileId { get; set; }

        public string FileVerName { get; set; }

        public string FileVerExtName { get; set; }

        public long FileVerSize { get; set; }

        public int FileVerNum { get; set; }

        public int FileSubVerNum { get; set; }

        public string FileVerRemark { get; set; }

        public int FileVerState { get; set; }

        public int RegionId { get; set; }

        public int FileVerCreateOperator { get; set; }

        public DateTime FileVerCreateTime { get; set; }

        /// <summary>
        /// How the version was made (EDoc2ApiConst.FileCreateType).
        /// </summary>
        public int FileVerCreateType { get; set; }

        /// <summary>
        /// The storage directory and the name the file agent gave the content, when it reports them.
        /// </summary>
        public int DirId { get; set; }

        public string FilePhyStorageName { get; set; }
    }
}
