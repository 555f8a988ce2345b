using System;

namespace MelvoZa.Services
{
    /// <summary>
    /// Removing a file (such as a client log dump) from the shared storage.
    /// </summary>
    public partial interface ISharedStorageProvider
    {
        void DeleteFile(string path, long ticks, bool isCache);
    }
}
