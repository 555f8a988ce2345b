using System.Linq;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The number (identity id) of the Everyone group.
        /// </summary>
        public void GetEveryOneGroupId(string token, ref int groupId)
        {
            groupId = _instance.DataProviderManager.GroupDataProvider.Query(g => g.Code == "Everyone").Select(g => g.IdentityId).FirstOrDefault();
        }
    }
}
