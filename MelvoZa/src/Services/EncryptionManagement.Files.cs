using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Encryption;

namespace MelvoZa.Services
{
    /// <summary>
    /// The encryptions of file versions (table DmsEncryption).
    /// </summary>
    public partial class EncryptionManagement
    {
        /// <summary>
        /// Up to topNum encryptions of the region whose file and encryption are in the states, the oldest first.
        /// </summary>
        public int GetEncryptByFileStateAndEncryptState(int topNum, int fileState, int encryptState, int regionId, out List<EDoc2Encryption> encryptions)
        {
            encryptions = _instance.DataProviderManager.DmsEncryptionDataProvider
                .Query(e => e.FileState == fileState && e.EncryptState == encryptState && e.RegionId == regionId)
                .OrderBy(e => e.Id).Take(topNum)
                .Select(e => new EDoc2Encryption { Id = e.Id, FileId = e.FileId, FileVerId = e.FileVerId, RegionId = e.RegionId, FileState = e.FileState, EncryptState = e.EncryptState, CreateTime = e.CreateTime })
                .ToList();
            return EDoc2WebCode.OK;
        }
    }
}
