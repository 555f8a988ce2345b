using MelvoZa.Common;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;

namespace MelvoZa.Services
{
    /// <summary>
    /// Users as the document core sees them: the organisation services behind tokens, impersonation and strategies.
    /// </summary>
    public partial class OrgnizationManagement : EDoc2ServiceBase, IOrgnizationManagement, IBaseManagement
    {
        public bool IsLogin(string token)
        {
            return OrganizationServiceManager.GetInstance().AuthenticationService.TryAuthenticateToken(token);
        }

        /// <summary>
        /// Ends the sign-in of the token.
        /// </summary>
        public int UndoImpersonate(string token)
        {
            _instance.EDoc2Managers.SignedInUserManager.Remove(token);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The user the token stands for; returns 0 when there is one, else a non-zero code and null. The user is
        /// read from the database each time, so fromCache changes nothing.
        /// </summary>
        public int GetCurrentUserInfo(string token, out UserInfo userInfo, bool fromCache = false)
        {
            userInfo = OrganizationServiceManager.GetInstance().AuthenticationService.GetAuthenticatedUser(token);
            if (userInfo != null)
            {
                _instance.DocumentManagement.GetTopPersonalFolderId(userInfo, out int personalFolderId);
                userInfo.TopPersonalFolderId = personalFolderId;
            }
            return userInfo != null ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// The user with the number userId (its IdentityId); null when there is none.
        /// </summary>
        public BasicInfo GetUserBasicInfo(int userId)
        {
            return OrganizationServiceManager.GetInstance().UserService.GetUserByIdentityId(userId);
        }

        /// <summary>
        /// Signs the account in for server code that holds the access code (ImpersonateHelper.GetAccessToken()),
        /// without its password; ip is kept as the client's address. Returns 0 and the token, else a non-zero code.
        /// </summary>
        public int ImpersonateByLoginName(string loginName, string ip, string accessToken, out string impersonateToken)
        {
            impersonateToken = null;
            if (!AccessToken.IsValid(accessToken))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            try
            {
                impersonateToken = OrganizationServiceManager.GetInstance().AuthenticationService.SignIn(
                    new AuthenticationInfo { Account = loginName },
                    new AuthenticationClientInfo { IP = ip, ClientType = AuthenticationClientType.Server });
                return (int)EDocErrorCode.Success;
            }
            catch (OrganizationException)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
        }

        /// <summary>
        /// Like ImpersonateByLoginName, for the user with the number userId.
        /// </summary>
        public int Impersonate(int userId, string ip, string accessToken, out string impersonateToken)
        {
            impersonateToken = null;
            BasicInfo user = GetUserBasicInfo(userId);
            if (user == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            return ImpersonateByLoginName(user.Account, ip, accessToken, out impersonateToken);
        }

        public int GetUserPwdStrategy(out PasswordStrategy strategy)
        {
            return _instance.SystemManagement.GetPasswordStrategy(out strategy);
        }

        public int GetLoginStrategy(out LoginStrategyInfo strategy)
        {
            return _instance.SystemManagement.GetLoginStrategy(out strategy);
        }

        public int SetLoginStrategy(string userId, LoginStrategyInfo strategy)
        {
            return _instance.SystemManagement.SetLoginStrategy(userId, strategy);
        }
    }
}
