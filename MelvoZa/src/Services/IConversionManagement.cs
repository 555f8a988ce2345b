using MelvoZa.Conversion;
using MelvoZa.Document;
using System.Collections.Generic;
using MelvoZa.Api.Conversion;

namespace MelvoZa.Services
{
    /// <summary>
    /// Preview conversion settings and thumbnails.
    /// </summary>
    public partial interface IConversionManagement
    {
        int GetConfigItem(string token, string type, out ConverterItem item);

        int GetConfigItem(string type, out ConverterItem item);

        int GetFileRegionIdByFileVerId(int fileVerId, out int regionId);

        int DeleteFileThumbnailByFileId(int instanceId, int fileId);

        int ReAddThumbnailTask(int regionId, int fileId, int fileVerId, string fileExtName);

        int GetOnlineEditingFileVer(int operatorId, IEDoc2File file, out IEDoc2FileVer fileVer);

        string GetCalcOnlineEditingUrl(int fileId, int configId, int regionId);

        FileConversionStrategy ConversionStrategyConfig();

        List<PreviewSetting> GetPreviewSetting();

        int EditPreviewSetting(PreviewSetting setting, string token);
    }
}
