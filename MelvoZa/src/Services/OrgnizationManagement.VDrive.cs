using System;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sign-in of the virtual-drive client: the codes it checks before the password, the sign-in of a client
    /// kind, and the sign-out.
    /// </summary>
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The cache of the codes sent to a mobile phone for a sign-in, by account (five minutes each).
        /// </summary>
        private const string LoginValidateCodeCacheName = "loginValidateCode";

        /// <summary>
        /// Checks the codes a sign-in of the account needs before its password: a code sent to its mobile phone
        /// (SendLoginValidateCode) while one waits, and the authenticator app's code when the login strategy asks a
        /// basic user who set the app up for it. Returns 0, or throws ValidateCodeException or
        /// GoogleAuthenticatorCodeNotValidateExpcetion.
        /// </summary>
        public int CheckLoginValidateCode(LoginStrategyInfo strategy, string account, string password, string validateCode, string userHostAddress, AuthenticationClientType clientType)
        {
            UserInfo user = string.IsNullOrEmpty(account) ? null : Org.UserService.GetUserByAccount(account);
            if (user == null)
            {
                return (int)EDocErrorCode.Success;
            }
            var sentCodes = new EDoc2CacheManager(LoginValidateCodeCacheName);
            object sentCode = sentCodes.Get(account);
            if (sentCode != null)
            {
                if (validateCode != sentCode.ToString())
                {
                    throw new ValidateCodeException();
                }
                sentCodes.Remove(account);
            }
            if (strategy != null && strategy.EnableValidateTwoFactor && strategy.EnableValidateTwoFactorType == EnableValidateTwoFactorEnum.GoogleAuthenticator
                && user.Role == UserRole.BasicUser && user.GAStatus && !GoogleAuthenticatorCore.ValidateTwoFactorPIN(user.SecretKey, validateCode))
            {
                throw new GoogleAuthenticatorCodeNotValidateExpcetion(LoginErrorCode.WrongAuthenticatorCode);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Signs the account in with its password from a client of the kind clientType; returns 0 and the token.
        /// The sign-in's refusals are its exceptions (AccountNotFoundException, PasswordWrongException ...).
        /// </summary>
        public int LoginByClient(string domainIp, string account, string password, string userHostAddress, int clientType, string clientId, ref string token)
        {
            var authInfo = new AuthenticationInfo { Account = account, Password = password ?? string.Empty, DomainIp = domainIp };
            var clientInfo = new AuthenticationClientInfo { IP = userHostAddress, ClientType = (AuthenticationClientType)clientType, ID = clientId };
            token = Org.AuthenticationService.SignIn(authInfo, clientInfo);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sends a six-digit code to the mobile phone of the account key and keeps it for the sign-in that follows;
        /// returns 0, or LoginErrorCode.SendMobileCodeFailed when the account has no phone or the message fails.
        /// </summary>
        public int SendLoginValidateCode(string key)
        {
            UserInfo user = string.IsNullOrEmpty(key) ? null : Org.UserService.GetUserByAccount(key);
            if (user == null || string.IsNullOrEmpty(user.Mobile))
            {
                return LoginErrorCode.SendMobileCodeFailed;
            }
            string code = new Random().Next(0, 1000000).ToString("D6");
            if (!_instance.TeamManagement.SendSms(user.Mobile, code).Successed)
            {
                return LoginErrorCode.SendMobileCodeFailed;
            }
            new EDoc2CacheManager(LoginValidateCodeCacheName).Add(key, code, new ExpirationCacheDependency(DateTime.Now.AddMinutes(5)));
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Ends the sign-in of the token.
        /// </summary>
        public int LogoutWs(string token)
        {
            Org.AuthenticationService.SignOut(token);
            return (int)EDocErrorCode.Success;
        }
    }
}
