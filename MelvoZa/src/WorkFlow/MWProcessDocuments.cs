namespace MelvoZa.WorkFlow
{
    /// <summary>
    /// A file that a process hands over: the file made (NewFileID) in the folder it goes to, and the file it replaces.
    /// </summary>
    public class MWProcessDocuments
    {
        public int ProcessType { get; set; }

        public int NewFileID { get; set; }

        public int OldFileID { get; set; }

        public int FolderID { get; set; }
    }
}
