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

        public int GetFileVerGuid(string convKey, out DmsFileVerGuidDataEntity fileVerGuid)
        {
            throw new NotImplementedException();
        }

        public int GetFileVerGuidByGuidAndFileVerId(int fileVerId, string convKey, out DmsFileVerGuidDataEntity fileVerGuid)
        {
            throw new NotImplementedException();
        }
    }
}
