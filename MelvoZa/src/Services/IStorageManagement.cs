using MelvoZa.Storage;

namespace MelvoZa.Services
{
    /// <summary>
    /// Storage directories and template files.
    /// </summary>
    public partial interface IStorageManagement
    {
        void InitTempFile();
    }
}
