using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A publication of files or of a folder, reached by its code.
    /// </summary>
    public class IEDoc2FilePublish
    {
        /// <summary>
        /// The user who published.
        /// </summary>
        public int UserId { get; set; }

        public int FolderId { get; set; }

        /// <summary>
        /// 2 when the publication asks for a password.
        /// </summary>
        public int PublishAuthType { get; set; }

        public string Publish_Password { get; set; }

        public int PublishId { get; set; }

        public string Publish_Code { get; set; }

        public string Publish_Name { get; set; }

        public string UserName { get; set; }

        public DateTime Publish_BeginTime { get; set; }

        /// <summary>
        /// The last day the publication may be reached (MaxValue: no end).
        /// </summary>
        public DateTime Publish_EndTime { get; set; }

        public int Publish_Permission { get; set; }

        public bool Publish_Recursive { get; set; }

        public string Publish_RefuseFolderIds { get; set; }

        public string Publish_RefuseFileIds { get; set; }

        public string Publish_Remark { get; set; }

        /// <summary>
        /// 1: a folder's publication, 2: files'.
        /// </summary>
        public int Publish_DocType { get; set; }

        /// <summary>
        /// The folder, or the first file, published.
        /// </summary>
        public int Publish_DocId { get; set; }

        public string Publish_DocName { get; set; }

        public int Publish_DocNum { get; set; }

        public int Publish_DownLoadTime { get; set; }

        public int Publish_PreviewTimes { get; set; }

        /// <summary>
        /// 0: open, else closed by its publisher (ChangeFolderPublish).
        /// </summary>
        public int Publish_State { get; set; }
    }
}

namespace MelvoZa.Document
{
    /// <summary>
    /// A publication of files as the publication lists hand it out.
    /// </summary>
    public class EDoc2FilePublish : IEDoc2FilePublish
    {
    }

    /// <summary>
    /// A publication of a folder as the publication lists hand it out.
    /// </summary>
    public class EDoc2FolderPublish : IEDoc2FolderPublish
    {
    }
}
