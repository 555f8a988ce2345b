using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileVerManagement
    {
        IEDoc2StorageDirectory GetStorageDirectory(int dirId);
    }
}
