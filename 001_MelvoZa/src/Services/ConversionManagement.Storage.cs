using System;
using System.Collections.Generic;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    public partial class ConversionManagement
    {
        public int GetConversionFileStorageInfoByVerId(int regionId, string fileMd5, string convType, int browserPlatform,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out object fileConversion, out object fileVerConversionGuidInfos)
        {
            throw new NotImplementedException();
        }

        public int GetThumConversionFileStorageInfo(int regionId, string fileMd5, string convType,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out object thumbnailTask, out object fileVerConversionGuidInfos)
        {
            throw new NotImplementedException();
        }

        public int GetFileConversionByMD5(int regionId, string fileMd5, string convType, out object fileConversions)
        {
            throw new NotImplementedException();
        }

        public int GetThumbnailTaskByMD5(int regionId, string fileMd5, string convType, out object thumbnailTasks)
        {
            throw new NotImplementedException();
        }
    }
}
