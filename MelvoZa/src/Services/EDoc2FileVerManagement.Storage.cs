using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public partial class EDoc2FileVerManagement
    {
        /// <summary>
        /// The storage directory a version's file is kept in (null when there is none).
        /// </summary>
        public IEDoc2StorageDirectory GetStorageDirectory(int dirId)
        {
            _instance.StorageManagement.GetStorageDirectory(dirId, out IEDoc2StorageDirectory storageDirectory);
            return storageDirectory;
        }
    }
}
