using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A user's personal top folder, as the list of all personal folders holds it: the folder, the user it belongs to
    /// (by number, and name), its size and the size it may reach.
    /// </summary>
    public class IEdoc2AllPersonFileFolder
    {
        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public long FolderSize { get; set; }

        public long FolderMaxFolderSize { get; set; }

        public DateTime FolderCreateTime { get; set; }
    }
}
