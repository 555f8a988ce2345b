using MelvoZa.Api;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetFileById(out FileData fileData, int fileId);

        int UpdateFileIndexState(int fileId, int indexState);
    }
}
