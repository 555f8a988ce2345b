using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        IContentAnalyzerManagement ContentAnalyzerManagement { get; }
    }
}
