using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa
{
    /// <summary>
    /// The list views a folder shows its content in (table DmsDocView).
    /// </summary>
    public class EDoc2DocViewManager
    {
        /// <summary>
        /// The entry type of a folder's own views; the default views have entry type 0.
        /// </summary>
        private const int FolderEntryType = 1;

        private readonly IEDoc2Instance instance;

        public EDoc2DocViewManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The folder's views: its own, else those of the nearest folder above it that has some, else the default views.
        /// </summary>
        public int GetEntryDocViewList(int folderId, out List<DocView.DocViewInfo> docViews)
        {
            instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            var owners = (folder == null ? new string[0] : folder.FolderPath.Split('\\')).Reverse().Select(int.Parse)
                .Select(id => new { EntryType = FolderEntryType, EntryId = id }).Concat(new[] { new { EntryType = 0, EntryId = 0 } });
            docViews = new List<DocView.DocViewInfo>();
            foreach (var owner in owners)
            {
                docViews = instance.DataProviderManager.DmsDocViewDataProvider.Query(v => v.EntryType == owner.EntryType && (owner.EntryType == 0 || v.EntryId == owner.EntryId))
                    .Select(v => new DocView.DocViewInfo { EntryType = v.EntryType, EntryId = v.EntryId, ViewName = v.ViewName, ConfigString = v.ConfigString, IsDefault = v.IsDefault })
                    .ToList();
                if (docViews.Count > 0)
                {
                    break;
                }
            }
            return 0;
        }
    }
}
