using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// A page of a folder's children as the folder view returns it: the columns by name and width.
    /// </summary>
    public class IDocListInfoNew
    {
        public List<DocInfoItemNew> InfoItems { get; set; }

        public List<Dictionary<string, object>> FilesInfo { get; set; }

        public List<Dictionary<string, object>> FoldersInfo { get; set; }

        public Dictionary<string, object> Settings { get; set; }
    }

    /// <summary>
    /// A column of a document list.
    /// </summary>
    public class DocInfoItemNew
    {
        public string name { get; set; }

        public string width { get; set; }
    }
}
