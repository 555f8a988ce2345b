using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.WebCommon;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sensitive-word entries, kept in MariaDB.
    /// </summary>
    public class SensitiveWordFilterManagement : EDoc2ServiceBase, ISensitiveWordFilterManagement, IBaseManagement
    {
        private static readonly DataProviderBase<DmsSensitiveWordDataEntity> provider = new DataProviderBase<DmsSensitiveWordDataEntity>();

        public IList<SensitiveWordInfo> GetKeywordList()
        {
            return provider.Select().OrderBy(w => w.AutoId).Select(w => MetaDataManagement.Copy<SensitiveWordInfo>(w)).ToList();
        }

        /// <summary>
        /// Whether a word of the entry (comma-separated, compared exactly) stands in another entry than excludedId.
        /// </summary>
        public bool ExistsSameWord(string keywordStr, int excludedId)
        {
            var words = keywordStr.Split(',');
            return provider.Query(w => w.AutoId != excludedId).Any(w => w.KeywordStr.Split(',').Intersect(words).Any());
        }

        public void AddKeyword(SensitiveWordInfo info)
        {
            provider.Insert(MetaDataManagement.Copy<DmsSensitiveWordDataEntity>(info));
        }

        public void EditKeyword(SensitiveWordInfo info)
        {
            provider.Update(MetaDataManagement.Copy<DmsSensitiveWordDataEntity>(info));
        }

        public void DeleteKeyword(int id)
        {
            provider.DeleteByPrimaryKeys(id);
        }
    }
}
