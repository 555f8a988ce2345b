using System;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// Reads the files stored for file versions (conversions and the like) by their keys.
    /// </summary>
    public class EDoc2FileVerManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FileVerManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The stored version (fileType names the kind of entry and is not read: every version is a file's).
        /// </summary>
        public int GetVersionByVerId(int fileVerId, int fileType, out DmsFileVerDataEntity fileVer)
        {
            fileVer = instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            return fileVer == null ? Common.EDoc2WebCode.DS_FileVersionNotFoundById : Common.EDoc2WebCode.OK;
        }

        public int UpdateFileVer(int fileVerId, int fileType, DmsFileVerDataEntity fileVer)
        {
            instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            return Common.EDoc2WebCode.OK;
        }

        /// <summary>
        /// The stored file of the key; DS_FileNotFound when there is none.
        /// </summary>
        public int GetFileVerGuid(string convKey, out DmsFileVerGuidDataEntity fileVerGuid)
        {
            fileVerGuid = instance.DataProviderManager.DmsFileVerGuidDataProvider.SelectFirstOrDefault(g => g.ConvKey == convKey);
            return fileVerGuid == null ? Common.EDoc2WebCode.DS_FileNotFound : Common.EDoc2WebCode.OK;
        }

        public int GetFileVerGuidByGuidAndFileVerId(int fileVerId, string convKey, out DmsFileVerGuidDataEntity fileVerGuid)
        {
            fileVerGuid = instance.DataProviderManager.DmsFileVerGuidDataProvider.SelectFirstOrDefault(g => g.FileVerId == fileVerId && g.ConvKey == convKey);
            return fileVerGuid == null ? Common.EDoc2WebCode.DS_FileNotFound : Common.EDoc2WebCode.OK;
        }
    }
}
