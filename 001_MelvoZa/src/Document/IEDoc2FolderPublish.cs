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
    }
}
