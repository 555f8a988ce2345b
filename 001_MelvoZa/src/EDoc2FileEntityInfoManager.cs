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
    }
}
