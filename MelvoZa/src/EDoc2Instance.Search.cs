using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The managements of the content analyzers and of OCR, made on first use, and the attachments' top folder.
    /// </summary>
    public partial class EDoc2Instance
    {
        private IContentAnalyzerManagement contentAnalyzerManagement;
        private IOCRManagement ocrManagement;

        public IContentAnalyzerManagement ContentAnalyzerManagement
        {
            get { return contentAnalyzerManagement ?? (contentAnalyzerManagement = Create<ContentAnalyzerManagement>()); }
        }

        public IOCRManagement OCRManagement
        {
            get { return ocrManagement ?? (ocrManagement = Create<OCRManagement>()); }
        }

        /// <summary>
        /// The top folder of attachments (and of the files OCR makes).
        /// </summary>
        public int TopAttachFolderId
        {
            get { return Services.DocumentManagement.TopAttachmentFolderId; }
        }
    }
}
