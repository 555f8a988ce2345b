using System.IO;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// The stored files (file entities) of the storages: the data of each file version is a file under the
    /// storage's "files" folder.
    /// </summary>
    public class EDoc2FileEntityInfoManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FileEntityInfoManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The number of file versions the storage holds.
        /// </summary>
        public int GetFileTotalCountByRegionId(int storageId, out long fileTotalCount)
        {
            fileTotalCount = 0;
            RegionStorageDataEntity storage = instance.DataProviderManager.RegionStorageDataProvider.SelectByPrimaryKeys(storageId);
            if (storage == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            string filesFolder = Path.Combine(storage.StoragePath, "files");
            if (Directory.Exists(filesFolder))
            {
                fileTotalCount = Directory.GetFiles(filesFolder).LongLength;
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The bytes the region's storages save by sharing stored files between versions: none, as each version's
        /// data is a stored file of its own.
        /// </summary>
        public int GetSaveSpaceByRegionId(int regionId, out long saveSpace)
        {
            saveSpace = 0;
            return (int)EDocErrorCode.Success;
        }
    }
}
