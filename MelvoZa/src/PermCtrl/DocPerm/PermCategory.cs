namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A named set of document permissions.
    /// </summary>
    public class PermCategory
    {
        public int CateId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 1: a set for folders, 2: for files.
        /// </summary>
        public int EntryType { get; set; }

        public string Summary { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// The permission bits of the set.
        /// </summary>
        public int Perm { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public int PermFileVers { get; set; }

        public int PermFileAttachs { get; set; }
    }
}
