using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Data.DataProviders
{
    /// <summary>
    /// The decryption records of file versions.
    /// </summary>
    public class DmsFileDecryptDataProvider : DataProviderBase<DmsFileDecryptDataEntity>
    {
        /// <summary>
        /// Sets the state, decrypting address and storage path of a version's record; answers how many rows changed.
        /// </summary>
        public int UpdateDecryptState(int fileVerId, string decryptIP, int decryptState, string storagePath)
        {
            return (int)Write(session => session.CreateQuery("update DmsFileDecryptDataEntity set DecryptIP = :ip, DecryptState = :state, StoragePath = :path where FileVerId = :id")
                .SetParameter("ip", decryptIP).SetParameter("state", decryptState).SetParameter("path", storagePath).SetParameter("id", fileVerId).ExecuteUpdate());
        }

        public int UpdateByPrimaryKeys(DmsFileDecryptDataEntity entity)
        {
            return Update(entity);
        }

        public List<DmsFileDecryptDataEntity> GetFileDecryptList(List<int> fileVerIds)
        {
            return Query(p => fileVerIds.Contains(p.FileVerId)).ToList();
        }

        /// <summary>
        /// The state of a version's record; 0 when it has none.
        /// </summary>
        public int GetDecryptStatus(int fileVerId)
        {
            return SelectByPrimaryKeys(fileVerId)?.DecryptState ?? 0;
        }

        /// <summary>
        /// Deletes the records whose property (the key) is in the list (the value), for each pair.
        /// </summary>
        public int DeleteByHQLInWhere(Dictionary<string, List<int>> inWhere)
        {
            return (int)Write(session => inWhere.Sum(pair => session.CreateQuery("delete from DmsFileDecryptDataEntity where " + pair.Key + " in (:values)")
                .SetParameterList("values", pair.Value).ExecuteUpdate()));
        }
    }
}
