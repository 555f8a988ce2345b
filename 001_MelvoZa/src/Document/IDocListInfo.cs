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
    }
}
