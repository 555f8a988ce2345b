using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Folder operations: paths, permission, version strategy.
    /// </summary>
    public interface IEDoc2FolderManagement
    {
        int GetVersionStrategy(string folderPath, out IVersionStrategy versionStrategy);

        int GetFolderNamePath(string folderPath, out string namePath);

        int CalculatePermission(string token, int folderId, out int permission);

        int GetFolderMetaTypesAndValues(int folderId, int objType, ref System.Collections.Generic.List<MelvoZa.MetaData.IEDoc2MetaObjType> metaObjTypes, bool withValues, ref bool updateFolderStrategy);

        int UpdateFolderOfflinePermission(string token, int folderId, int offlineState);
    }
}
