using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        /// <summary>
        /// perm is 1 when the token's user may use the function (a system administrator always may), else 0.
        /// </summary>
        public int GetUserFuncPerm(string token, int functionId, out int perm)
        {
            UserModel user = _instance.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(_instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token));
            perm = user != null && (user.Role == (int)UserRole.SystemAdministrator || Functions.HasPermission(user.ID, functionId.ToString())) ? 1 : 0;
            return 0;
        }
    }
}
