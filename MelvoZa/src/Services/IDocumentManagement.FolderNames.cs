using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folders found by their name in a parent, the recycle bin's counts and a folder's name path by its id, as the
    /// virtual-drive client's folder handlers ask for them.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int ExistsFolder(string token, int parentFolderId, string folderName, out bool existed);

        int GetFolderByName(string token, int parentFolderId, string folderName, ref IEDoc2Folder folder);

        int GetDeleteFolderSizeChildCount(string token, out IFolderSizeChildCacheEntity folderSize);

        string GetActualFolderPath(int folderId);
    }
}
