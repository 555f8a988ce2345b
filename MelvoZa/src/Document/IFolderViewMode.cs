namespace MelvoZa.Document
{
    /// <summary>
    /// A way the folder view shows a folder's content (list, thumbnails ...).
    /// </summary>
    public class IFolderViewMode
    {
        public int ViewModeId { get; set; }

        public string ViewModeName { get; set; }

        public int SortOrder { get; set; }
    }
}
