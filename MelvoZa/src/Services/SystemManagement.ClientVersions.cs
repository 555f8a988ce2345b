using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        /// <summary>
        /// The latest released version of the client kind; a kind's package is built for one platform, so the
        /// platform the client names does not narrow it. Unsuccessful and null when none was released.
        /// </summary>
        public int GetUpdatedVersion(string token, int clientType, int platform, out EDoc2UpdatedVersion version)
        {
            return GetUpdatedVersion(token, clientType, out version);
        }

        public int GetUpdatedVersion(string token, int clientType, out EDoc2UpdatedVersion version)
        {
            int result = GetUpdatedVersion(clientType, out EDoc2UpdatedVersionInfo latest);
            version = latest;
            return result;
        }

        /// <summary>
        /// The latest released version of the client kind with its image: the bytes of its file in the QR code
        /// folder of the shared storage (this node's copy first), none when it has no file there.
        /// </summary>
        public int GetUpdatedVersionInfo(string token, int clientType, out EDoc2UpdatedVersionInfo version)
        {
            int result = GetUpdatedVersion(clientType, out version);
            if (version != null)
            {
                string filePath = System.IO.Path.Combine("external", "QRcode", version.FileName ?? string.Empty);
                var storage = _instance.SharedStorageProvider;
                using (System.IO.Stream stream = storage.ExistsLocalFile(filePath) ? System.IO.File.OpenRead(storage.GetDiskFilePath(filePath)) : storage.ReadFile(filePath, null, false))
                using (var image = new System.IO.MemoryStream())
                {
                    stream?.CopyTo(image);
                    version.Image = image.ToArray();
                }
            }
            return result;
        }

        private int GetUpdatedVersion(int clientType, out EDoc2UpdatedVersionInfo version)
        {
            DmsUpdatedVersionDataEntity entity = _instance.DataProviderManager.UpdatedVersionDataProvider.Query(v => v.ClientType == clientType)
                .OrderByDescending(v => v.ReleaseTime)
                .FirstOrDefault();
            version = entity == null ? null : new EDoc2UpdatedVersionInfo
            {
                VersionId = entity.VersionId,
                ClientType = entity.ClientType,
                VersionNumber = entity.VersionNumber,
                ReleaseTime = entity.ReleaseTime,
                Remarks = entity.Remarks,
                FileName = entity.FileName
            };
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Records a released version of the client kind; answers 1 when it was recorded.
        /// </summary>
        public int AddUpdatedVersion(string token, int clientType, string versionNumber, DateTime releaseTime, string remarks, string fileName)
        {
            Version parsed;
            if (!Version.TryParse(versionNumber, out parsed))
            {
                return 0;
            }
            _instance.DataProviderManager.UpdatedVersionDataProvider.Insert(new DmsUpdatedVersionDataEntity
            {
                VersionId = Guid.NewGuid().ToString("N"),
                ClientType = clientType,
                VersionNumber = versionNumber,
                ReleaseTime = releaseTime,
                Remarks = remarks,
                FileName = fileName
            });
            return 1;
        }

        /// <summary>
        /// Changes the remarks of the version; answers 1 when it was found.
        /// </summary>
        public int UpdateUpdatedVersion(string token, string versionId, string remarks)
        {
            var provider = _instance.DataProviderManager.UpdatedVersionDataProvider;
            DmsUpdatedVersionDataEntity entity = provider.SelectByPrimaryKeys(versionId);
            if (entity == null)
            {
                return 0;
            }
            entity.Remarks = remarks;
            return provider.Update(entity);
        }

        /// <summary>
        /// The upgrading strategies of the client kind, the oldest release first.
        /// </summary>
        public int GetUpgradingStrategyByType(string token, int clientType, out List<EDoc2UpgradingStrategy> strategies)
        {
            strategies = _instance.DataProviderManager.UpgradingStrategyDataProvider.Query(s => s.StrategyType == clientType)
                .OrderBy(s => s.ReleaseTime)
                .Select(s => new EDoc2UpgradingStrategy
                {
                    Strategyid = s.Strategyid,
                    DistributionType = s.DistributionType,
                    StrategyType = s.StrategyType,
                    Version = s.Version,
                    StrategyContent = s.StrategyContent,
                    ReleaseTime = s.ReleaseTime,
                    Remarks = s.Remarks,
                    Level = s.Level
                })
                .ToList();
            return (int)EDocErrorCode.Success;
        }
    }
}
