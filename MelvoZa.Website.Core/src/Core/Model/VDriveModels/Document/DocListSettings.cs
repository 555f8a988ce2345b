/*
 * Paging and view values that DocListInfo.Parse fills from the settings dictionary; missing keys
 * leave zero or null.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class DocListSettings
    {
        public int PageNum { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }

        public string ViewMode { get; set; }

        public int DocViewId { get; set; }
    }
}
