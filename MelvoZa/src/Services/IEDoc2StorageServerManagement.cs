using System.Collections.Generic;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    /// <summary>
    /// The directories of the storage servers.
    /// </summary>
    public interface IEDoc2StorageServerManagement
    {
        List<IEDoc2StorageDirectory> GetStorageDirectoryList(int serverId);
    }
}
