namespace MelvoZa.SyncEntry
{
    /// <summary>
    /// A strategy of the sync client: the members it applies to (IncludeMems) and not (RefuseMems), each
    /// "id|memberType;" ; the server folder and the client folder it keeps in step, in which direction and mode,
    /// with or without subfolders, and the file types it takes or refuses.
    /// </summary>
    public class IEDoc2ClientSyncStrategy
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The user the strategy is for (0: the members it names).
        /// </summary>
        public int UserId { get; set; }

        public string IncludeMems { get; set; }

        public string RefuseMems { get; set; }

        public int ServerFolderId { get; set; }

        public string ClientName { get; set; }

        public string ClientPath { get; set; }

        public int Direction { get; set; }

        public int Mode { get; set; }

        public bool Recursive { get; set; }

        public string IncludeFileType { get; set; }

        public string RefuseFileType { get; set; }

        public string Config { get; set; }
    }
}
