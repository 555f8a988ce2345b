using MelvoZa.Storage;

namespace MelvoZa.Services
{
    /// <summary>
    /// Storage directories and template files.
    /// </summary>
    public interface IStorageManagement
    {
        int GetStorageDirectory(int dirId, out IEDoc2StorageDirectory storageDirectory);

        void InitTempFile();
    }
}
