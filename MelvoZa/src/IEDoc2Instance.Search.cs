using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        IContentAnalyzerManagement ContentAnalyzerManagement { get; }

        IOCRManagement OCRManagement { get; }

        int TopAttachFolderId { get; }
    }
}
