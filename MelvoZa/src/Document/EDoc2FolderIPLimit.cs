using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// The IP limit of a folder: the addresses (IPLimit, as the page writes them) from which it may be reached, who set
    /// it and when.
    /// </summary>
    public class EDoc2FolderIPLimit
    {
        public int id { get; set; }

        public int folderId { get; set; }

        public int userId { get; set; }

        public string IPLimit { get; set; }

        public DateTime createTime { get; set; }
    }
}
