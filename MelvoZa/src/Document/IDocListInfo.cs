using System.Collections.Generic;

namespace MelvoZa.Document
{
    /// <summary>
    /// One page of a folder's children: its folders and files, each as a dictionary of columns.
    /// </summary>
    public class IDocListInfo
    {
        public List<Dictionary<string, object>> FoldersInfo { get; set; }

        public List<Dictionary<string, object>> FilesInfo { get; set; }

        /// <summary>
        /// The list columns.
        /// </summary>
        public List<DocInfo.DocInfoItem> InfoItems { get; set; }

        /// <summary>
        /// The paging of the list: docViewId, pageNum, pageSize, totalCount.
        /// </summary>
        public Dictionary<string, object> Settings { get; set; }

        public bool EnabledOutSend { get; set; }

        public bool IsArchive { get; set; }

        public bool MustOnline { get; set; }

        public bool SecurityEnable { get; set; }

        /// <summary>
        /// The folder's archiving strategy, its workflow process strategies and the outward policy of its encrypted files.
        /// </summary>
        public Dictionary<string, object> ArchiveStrategy { get; set; }

        public List<Dictionary<string, object>> ProcessStrategy { get; set; }

        public int CiphertextOutwardPolicy { get; set; }
    }
}
