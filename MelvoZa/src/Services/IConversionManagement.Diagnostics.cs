using System.Collections.Generic;
using MelvoZa.Conversion;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The preview diagnostics: the conversions and thumbnail tasks by state, and the users' reports of failed previews.
    /// </summary>
    public partial interface IConversionManagement
    {
        int GetFileConversionList2(int instanceId, string extName, string name, List<ConversionState> stateList, int pageSize, int pageIndex, bool descending,
            out int recordCount, out List<IEDoc2FileConversion> fileConversions);

        int GetConversionCountGroupByState(string extName, out Dictionary<ConversionState, int> counts);

        int GetThumbnailConvCountGroupByState(out Dictionary<ConversionState, int> counts);

        IEDoc2FileConversion DescribeConversion(IEDoc2FileConversion conversion);

        int GetFileConversionReportList(string fileName, string fileExtName, string fileConverType, string fileConverState, string fileReportRemark,
            int pageSize, int pageNum, bool descending, string fileReportState, out int totalCount, out List<IEDoc2FileConvertionReport> reports);

        string GetFileConversionReportDetailList(string fileVerId);

        int DeleteFileConversionReport(string token, string fileVerId);

        int UpdateFileConversionReport(string fileVerIds);
    }
}
