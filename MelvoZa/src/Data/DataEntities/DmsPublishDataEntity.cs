using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A publication, reached by its code: of a folder (Publish_DocType 1, FolderId) or of files (2; the files in
    /// DmsPublishFile, FolderId the folder they are in).
    /// </summary>
    public class DmsPublishDataEntity
    {
        [Key]
        public int PublishId { get; set; }

        public string Publish_Code { get; set; }

        public int Publish_DocType { get; set; }

        public int Publish_DocId { get; set; }

        public int Publish_DocNum { get; set; }

        public int FolderId { get; set; }

        public string Publish_Name { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public DateTime Publish_BeginTime { get; set; }

        public DateTime Publish_EndTime { get; set; }

        public int Publish_Permission { get; set; }

        public int PublishAuthType { get; set; }

        public string Publish_Password { get; set; }

        public bool Publish_Recursive { get; set; }

        public string Publish_RefuseFolderIds { get; set; }

        public string Publish_RefuseFileIds { get; set; }

        public string Publish_Remark { get; set; }

        public int Publish_DownLoadTime { get; set; }

        public int Publish_PreviewTimes { get; set; }

        public int Publish_State { get; set; }
    }

    /// <summary>
    /// A file of a publication of files.
    /// </summary>
    public class DmsPublishFileDataEntity
    {
        [Key]
        public int PublishFileId { get; set; }

        public string Publish_Code { get; set; }

        public int FileId { get; set; }

        /// <summary>
        /// How often the file was downloaded through the publication (counted when it has a limit).
        /// </summary>
        public int DownloadCount { get; set; }
    }
}

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// How the page of a folder's publication shows it (default operation, list and view mode, page size).
    /// </summary>
    public class DmsFolderMiniPublishDataEntity
    {
        [Key]
        public int MiniPublishId { get; set; }

        public string PublishCode { get; set; }

        public int PublishDefaultOperation { get; set; }

        public string PublishListMode { get; set; }

        public int PublishPageCount { get; set; }

        public int PublishViewMode { get; set; }
    }
}
