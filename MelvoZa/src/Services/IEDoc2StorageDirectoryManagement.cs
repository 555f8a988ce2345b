using MelvoZa.Document;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    /// <summary>
    /// The servers of the storage directories, and where a version's file lies in them.
    /// </summary>
    public interface IEDoc2StorageDirectoryManagement
    {
        IEDoc2StorageServer GetStorageServer(int serverId);
    }

    public partial interface IStorageManagement
    {
        string GetAbsolutePathInternal(IEDoc2FileVer fileVer);
    }
}
