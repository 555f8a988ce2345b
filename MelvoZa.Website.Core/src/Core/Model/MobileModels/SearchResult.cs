/*
 * Holds one search response and has no logic of its own. The file, folder and strategy lists and
 * the two settings maps are loosely typed dictionaries keyed by string. The item list uses
 * DocInfoItemModel from the namespace imported above.
 */
using MelvoZa.Website.Model.MobileModels;
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    public class SearchResult
    {
        public System.Collections.Generic.Dictionary<string, object> ArchiveStrategy { get; set; }
        public bool EnabledOutSend { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> FilesInfo { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> FoldersInfo { get; set; }
        /// <summary>
        /// Only this collection is strongly typed; the keys and value types of the others are left
        /// to whatever code fills them.
        /// </summary>
        public System.Collections.Generic.List<MelvoZa.Website.Model.MobileModels.DocInfoItemModel> InfoItems { get; set; }
        public bool IsArchive { get; set; }
        public bool MustOnline { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> ProcessStrategy { get; set; }
        public bool SecurityEnable { get; set; }
        public System.Collections.Generic.Dictionary<string, object> Settings { get; set; }
    }
}
