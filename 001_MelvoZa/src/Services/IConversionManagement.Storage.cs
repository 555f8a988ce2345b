using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    /// <summary>
    /// Converted files and thumbnails found by the MD5 of their source, for the file agents.
    /// </summary>
    public partial interface IConversionManagement
    {
        int GetConversionFileStorageInfoByVerId(int regionId, string fileMd5, string convType, int browserPlatform,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out object fileConversion, out object fileVerConversionGuidInfos);

        int GetThumConversionFileStorageInfo(int regionId, string fileMd5, string convType,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out object thumbnailTask, out object fileVerConversionGuidInfos);

        int GetFileConversionByMD5(int regionId, string fileMd5, string convType, out object fileConversions);

        int GetThumbnailTaskByMD5(int regionId, string fileMd5, string convType, out object thumbnailTasks);
    }
}
