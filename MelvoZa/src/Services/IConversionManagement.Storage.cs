using System.Collections.Generic;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// Converted files and thumbnails found by the MD5 of their source, for the file agents.
    /// </summary>
    public partial interface IConversionManagement
    {
        int GetConversionFileStorageInfoByVerId(int regionId, string fileMd5, string convType, int browserPlatform,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out IEDoc2FileConversion fileConversion, out List<DmsFileVerGuidDataEntity> fileVerConversionGuidInfos);

        int GetThumConversionFileStorageInfo(int regionId, string fileMd5, string convType,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out DmsThumbnailTaskDataEntity thumbnailTask, out List<DmsFileVerGuidDataEntity> fileVerConversionGuidInfos);

        int GetFileConversionByMD5(int regionId, string fileMd5, string convType, out List<IEDoc2FileConversion> fileConversions);

        int GetThumbnailTaskByMD5(int regionId, string fileMd5, string convType, out List<DmsThumbnailTaskDataEntity> thumbnailTasks);
    }
}
