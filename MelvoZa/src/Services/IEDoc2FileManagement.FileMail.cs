using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        IEDoc2FileVer GetCurrentVersion(int fileVerId, int fileType);
    }
}
