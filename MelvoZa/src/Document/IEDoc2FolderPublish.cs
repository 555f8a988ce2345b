namespace MelvoZa.Document
{
    /// <summary>
    /// A publication of a folder.
    /// </summary>
    public class IEDoc2FolderPublish
    {
        /// <summary>
        /// How often its files may be downloaded; -1 for no limit.
        /// </summary>
        public int Publish_DownLoadTime { get; set; }

        /// <summary>
        /// 2 when a password (Publish_Password) opens it.
        /// </summary>
        public int PublishAuthType { get; set; }

        public string Publish_Password { get; set; }

        public int UserId { get; set; }

        public int FolderId { get; set; }

        public int PublishId { get; set; }

        public string Publish_Code { get; set; }

        public string Publish_Name { get; set; }

        public string UserName { get; set; }

        public System.DateTime Publish_BeginTime { get; set; }

        public System.DateTime Publish_EndTime { get; set; }

        public int Publish_Permission { get; set; }

        public bool Publish_Recursive { get; set; }

        public string Publish_RefuseFolderIds { get; set; }

        public string Publish_RefuseFileIds { get; set; }

        public string Publish_Remark { get; set; }

        public int Publish_State { get; set; }
    }
}
