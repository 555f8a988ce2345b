using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// Users as the document core sees them: tokens, impersonation, strategies.
    /// </summary>
    public partial interface IOrgnizationManagement
    {
        int ChangeCurrentUserInfo(string token, string realName, string email, int gender, System.DateTime birthday, string telephone, string mobile, string userFace);

        bool IsLogin(string token);

        int UndoImpersonate(string token);

        int GetCurrentUserInfo(string token, out UserInfo userInfo, bool fromCache = false);

        BasicInfo GetUserBasicInfo(int userId);

        int ImpersonateByLoginName(string loginName, string ip, string accessToken, out string impersonateToken);

        int Impersonate(int userId, string ip, string accessToken, out string impersonateToken);

        int GetUserPwdStrategy(out PasswordStrategy strategy);

        int GetLoginStrategy(out LoginStrategyInfo strategy);

        int SetLoginStrategy(string userId, LoginStrategyInfo strategy);
    }
}
