using System.Collections.Generic;
using MelvoZa.Conversion;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The preview diagnostics' repairs: failed conversions and thumbnail tasks listed, queued again or removed.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetFileConversion(string token, int fileId, int fileVerId, int atFileVerId, int browserPlatform, out IEDoc2FileConversion fileConversion);

        int SendPrintMessage(string token, int fileId, int optType, int fileVerId);

        int ReconvertAllConvError(string token);

        int ReconvertAllThumError(string token);

        int GetAllFileConvErrorEntity(string token, string extName, string convError, string fileName, int pageIndex, int pageSize, int sysType, int convState,
            out int recordCount, out List<IEDoc2FileConversion> fileConversions);

        int GetAllFileThumConvErrorEntity(string token, string extName, string convError, string fileName, int pageIndex, int pageSize, List<ConversionState> convStateList,
            out int recordCount, out List<IEDoc2ThumbnailTask> thumbnailTasks);

        int ReconvertFileVer(string token, int fileVerId, int sysType);

        int ReconvertThumFileVer(string token, int fileVerId);

        int DeleteFileConvErrorEntity(string token, int fileVerId, int sysType);

        int DeleteThumFileConvErrorEntity(List<int> fileVerIds);
    }
}
