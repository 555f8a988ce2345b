using System;
using System.IO;
using System.Threading;
using MelvoZa.Common;
using MelvoZa.Conversion;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;

namespace MelvoZa.Services
{
    /// <summary>
    /// The PDF attachment of a file: the PDF that the conversion service makes of its current version, kept as a file
    /// of the attachment folder and attached to it.
    /// </summary>
    public partial class DocumentManagement
    {
        private const string PdfConverterType = "PdfConverter";

        private static readonly TimeSpan PdfConversionWait = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Queues the PDF conversion of the file's current version (unless it has one that is not failed), waits for it
        /// (two minutes at most) and attaches the PDF to the file as a new file "name.pdf" of the attachment folder
        /// ("name (2).pdf" when that name is taken). Unsuccessful when the conversion fails or is not done in time.
        /// </summary>
        public int GeneratePdfAttachment(string token, int fileId)
        {
            int result = GetFileById(token, fileId, out IEDoc2File file);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFileConversionDataEntity conversion = WaitForPdfConversion(file);
            if (conversion.ConversionState != (int)PreviewConversionStates.FileConverted)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.ConversionManagement.GetFileRegionIdByFileVerId(file.FileCurVerId, out int regionId);
            result = _instance.FDFSManagement.GetConversionFileStorageInfo(file.FileCurVerId, regionId, conversion.ConversionFileName, out EDoc2FileStorageInfo stored);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            string name = Path.GetFileNameWithoutExtension(file.FileName) + ".pdf";
            name = FileNamed(TopAttachmentFolderId, name, 0) == null ? name : CopyName(TopAttachmentFolderId, name);
            Stream pdf = FileAgentBase.Create(FA.FAInstance, _instance).OpenReadAsync(stored.StorageId, stored.StoragePath).Result;
            int attachFileId = _instance.ImportSyncManagement.ImportFile(token, TopAttachmentFolderId, name, stored.FileSize, pdf, out string error);
            return attachFileId == 0 ? (int)EDocErrorCode.Unsuccessful : _instance.EDoc2FileManagement.CreateFileAttach(token, attachFileId, 0, fileId);
        }

        /// <summary>
        /// The version's PDF conversion once it is done or failed (or as it is when the wait is over).
        /// </summary>
        private DmsFileConversionDataEntity WaitForPdfConversion(IEDoc2File file)
        {
            var provider = _instance.DataProviderManager.FileConversionDataProvider;
            DmsFileConversionDataEntity conversion = provider.SelectFirstOrDefault(c => c.FileVerId == file.FileCurVerId && c.ConversionType == PdfConverterType);
            if (conversion == null || conversion.ConversionState == (int)PreviewConversionStates.ConversionFailed)
            {
                _instance.ConversionManagement.UpdateFileConversion(new EDoc2FileConversionInfo
                {
                    FileId = file.FileId, FileVerId = file.FileCurVerId, FileExtName = file.FileExtName, ConversionType = PdfConverterType,
                    ConversionState = (int)PreviewConversionStates.WaittingPreview, SystemType = (int)ClientDevice.PC, IsUseStorage = 1
                }, false);
            }
            DateTime end = DateTime.Now + PdfConversionWait;
            while (true)
            {
                conversion = provider.SelectFirstOrDefault(c => c.FileVerId == file.FileCurVerId && c.ConversionType == PdfConverterType);
                if (conversion.ConversionState == (int)PreviewConversionStates.FileConverted || conversion.ConversionState == (int)PreviewConversionStates.ConversionFailed || DateTime.Now > end)
                {
                    return conversion;
                }
                Thread.Sleep(500);
            }
        }
    }
}
