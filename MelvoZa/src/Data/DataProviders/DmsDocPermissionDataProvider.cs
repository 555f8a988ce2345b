using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Data.DataProviders
{
    /// <summary>
    /// The document permissions and their counts.
    /// </summary>
    public class DmsDocPermissionDataProvider : DataProviderBase<DmsDocPermissionDataEntity>
    {
        /// <summary>
        /// By member type: how many members of that type hold a permission on some document.
        /// </summary>
        public Dictionary<int, int> GetCountInfoOfDocType()
        {
            return Select().GroupBy(p => p.MemberType).ToDictionary(g => g.Key, g => g.Select(p => p.MemberId).Distinct().Count());
        }

        /// <summary>
        /// By member type: how many documents give a permission to a member of that type.
        /// </summary>
        public Dictionary<int, int> GetCountInfoOfMemberType()
        {
            return Select().GroupBy(p => p.MemberType).ToDictionary(g => g.Key, g => g.Select(p => new { p.EntryType, p.EntryId }).Distinct().Count());
        }
    }
}
