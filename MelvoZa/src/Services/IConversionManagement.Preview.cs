using System.Collections.Generic;
using MelvoZa.Conversion;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The converters and the preview conversions of file versions.
    /// </summary>
    public partial interface IConversionManagement
    {
        ConverterConfigurations GetConfigurations();

        ConverterConfigurations Configurations();

        IEDoc2FileConversion GetFileConversion(int fileId, int fileVerId, int browserPlatform);

        List<IEDoc2FileConversion> GetAllPlatformFileConversions(int fileId, int fileVerId);

        int GetConvertStatus(int fileVerId, int browserPlatform, out int convertStatus);

        int UpdateFileConversion(EDoc2FileConversionInfo conversionInfo, bool isPreview);

        int UpdateFileConversionState(int fileVerId, int conversionState, int browserPlatform);

        int JumpFileConversion(int fileVerId, int browserPlatform);

        int FillEDoc2ConverterList(PreviewParamInfo paramInfo, ref IEDoc2File file, ref IEDoc2FileVer fileVer, ref List<ConverterItem> converterList,
            ref List<ConverterItem> allConverterList, ref IEDoc2FileVer atFileVer, ref IEDoc2FileConversion conversion, ref bool previewByFileId, ref bool isViewDraft);

        bool ConversionStrategyConfigExistRule(string fileExtName, long fileSize, string filePath, bool isThumbnail);

        int GetPreviewAndThumbailData(string token, string previewToken, int fileId, int fileVerId, int requiredPerm, int leftSize, int rightSize,
            bool isPublish, string publishCode, int shareCode, int sharePerm, int browserPlatform, out List<int> imageIdList, out List<int> imageFileVerIdList,
            out List<string> imageNames, out List<string> thumbnailData, out List<string> previewData, bool isRightScroll = false);

        int AddThumbnailAndExtractInfo(int regionId, int fileId, int fileVerId, string fileExtName, bool isForce);
    }
}
