using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The management of the content analyzers, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private IContentAnalyzerManagement contentAnalyzerManagement;

        public IContentAnalyzerManagement ContentAnalyzerManagement
        {
            get { return contentAnalyzerManagement ?? (contentAnalyzerManagement = Create<ContentAnalyzerManagement>()); }
        }
    }
}
