using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;

namespace MelvoZa.Services
{
    public partial class ConversionManagement
    {
        /// <summary>
        /// A conversion by the converter convType, for the platform, of a version in the region whose data has the MD5:
        /// its stored converted file, the conversion and the version's stored converted files (none when there is none).
        /// </summary>
        public int GetConversionFileStorageInfoByVerId(int regionId, string fileMd5, string convType, int browserPlatform,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out IEDoc2FileConversion fileConversion, out List<DmsFileVerGuidDataEntity> fileVerConversionGuidInfos)
        {
            GetFileConversionByMD5(regionId, fileMd5, convType, out List<IEDoc2FileConversion> fileConversions);
            int device = DeviceOf(browserPlatform);
            fileConversion = fileConversions.FirstOrDefault(c => device == 0 || (c.SystemType & device) == device);
            fileStorageInfos = new List<EDoc2FileStorageInfo>();
            fileVerConversionGuidInfos = new List<DmsFileVerGuidDataEntity>();
            if (fileConversion != null)
            {
                fileVerConversionGuidInfos = GetConversionGuids(fileConversion.FileVerId);
                AddConversionStorageInfo(regionId, fileConversion.FileVerId, fileConversion.ConversionFileName, fileStorageInfos);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A done thumbnail of a version in the region whose data has the MD5, with its stored file and the version's
        /// stored converted files.
        /// </summary>
        public int GetThumConversionFileStorageInfo(int regionId, string fileMd5, string convType,
            out IList<EDoc2FileStorageInfo> fileStorageInfos, out DmsThumbnailTaskDataEntity thumbnailTask, out List<DmsFileVerGuidDataEntity> fileVerConversionGuidInfos)
        {
            GetThumbnailTaskByMD5(regionId, fileMd5, convType, out List<DmsThumbnailTaskDataEntity> thumbnailTasks);
            thumbnailTask = thumbnailTasks.FirstOrDefault();
            fileStorageInfos = new List<EDoc2FileStorageInfo>();
            fileVerConversionGuidInfos = new List<DmsFileVerGuidDataEntity>();
            if (thumbnailTask != null)
            {
                string key = thumbnailTask.ThumbnailPath;
                fileVerConversionGuidInfos = GetConversionGuids(thumbnailTask.FileVerId);
                foreach (DmsFileVerGuidDataEntity guid in fileVerConversionGuidInfos.Where(g => g.ConvKey == key))
                {
                    AddConversionStorageInfo(regionId, thumbnailTask.FileVerId, guid.ConvKey + guid.FileExtName, fileStorageInfos);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The done conversions by the converter convType of the versions in the region whose data has the MD5.
        /// </summary>
        public int GetFileConversionByMD5(int regionId, string fileMd5, string convType, out List<IEDoc2FileConversion> fileConversions)
        {
            var done = new[] { (int)PreviewConversionStates.FileConverted, 1 };
            fileConversions = _instance.DataProviderManager.FileConversionDataProvider
                .Query(c => c.RegionId == regionId && c.ConversionType == convType)
                .Where(c => done.Contains(c.ConversionState) && HasMd5(regionId, c.FileVerId, fileMd5))
                .SelectMany(c => GetAllPlatformFileConversions(c.FileId, c.FileVerId).Where(v => v.ConversionType == convType))
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The done thumbnail tasks of the versions in the region whose data has the MD5 (convType, when given, is the
        /// extension of the source).
        /// </summary>
        public int GetThumbnailTaskByMD5(int regionId, string fileMd5, string convType, out List<DmsThumbnailTaskDataEntity> thumbnailTasks)
        {
            thumbnailTasks = _instance.DataProviderManager.ThumbnailTaskDataProvider
                .Query(t => t.RegionId == regionId && t.State == 1)
                .Where(t => (string.IsNullOrEmpty(convType) || string.Equals(t.FileExtName, convType, StringComparison.OrdinalIgnoreCase)) && HasMd5(regionId, t.FileVerId, fileMd5))
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        private List<DmsFileVerGuidDataEntity> GetConversionGuids(int fileVerId)
        {
            return _instance.DataProviderManager.DmsFileVerGuidDataProvider.Query(g => g.FileVerId == fileVerId).ToList();
        }

        private void AddConversionStorageInfo(int regionId, int fileVerId, string fileName, IList<EDoc2FileStorageInfo> fileStorageInfos)
        {
            _instance.FDFSManagement.GetConversionFileStorageInfo(fileVerId, regionId, fileName, out EDoc2FileStorageInfo storageInfo);
            if (storageInfo != null)
            {
                fileStorageInfos.Add(storageInfo);
            }
        }

        /// <summary>
        /// Whether the data of the version, as a storage of the region holds it, has the MD5 (hex, any case).
        /// </summary>
        private bool HasMd5(int regionId, int fileVerId, string fileMd5)
        {
            string storagePath = FileAgentBase.GetStoragePath(FileStorageType.FILE_DATA, fileVerId, null);
            string path = _instance.DataProviderManager.RegionStorageDataProvider.Query(s => s.RegionId == regionId)
                .Select(s => Path.Combine(s.StoragePath, storagePath))
                .FirstOrDefault(File.Exists);
            if (path == null || string.IsNullOrEmpty(fileMd5))
            {
                return false;
            }
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return string.Equals(Convert.ToHexString(md5.ComputeHash(stream)), fileMd5, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
