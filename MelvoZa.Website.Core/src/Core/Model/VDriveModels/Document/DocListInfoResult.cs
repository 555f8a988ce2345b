/*
 * Adds the current folder's id, name and detail, plus the parsed DocListInfo, to the shared
 * result.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class DocListInfoResult : ResultInfo
    {
        public int CurrentFolderId { get; set; }

        public string CurrentFolderName { get; set; }

        public FolderInfo CurrentFolder { get; set; }

        public DocListInfo DocListInfo { set; get; }
    }
}
