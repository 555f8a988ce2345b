namespace MelvoZa.Document
{
    /// <summary>
    /// A user's personal top folder, as the list of all personal folders holds it.
    /// </summary>
    public class Edoc2AllPersonFileFolder : IEdoc2AllPersonFileFolder
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public long FolderSize { get; set; }

        public long FolderMaxFolderSize { get; set; }
    }
}
