using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Log;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Signs users in. Each sign-in gets a new token, kept with the user and the client in table SignedInUserModel.
    /// A sign-in with a password is written to the sign-in log, and when it succeeds to the user's operation log.
    /// </summary>
    public partial class AuthenticationService : EDoc2ServiceBase, IAuthenticationService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public AuthenticationService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        /// <summary>
        /// Signs the account in and returns its token. A sign-in that gives a password or a DomainIp (a sign-in
        /// form) must give the account's password; server code signing in on behalf of an account gives neither.
        /// A sign-in form from an address that the login strategy's IP filter denies (in a deny range, or in none of
        /// the allow ranges when there are any) is refused with IPDenyExpcetion.
        /// Throws AccountNotFoundException, AccountLockedException, AccountLogoffException or PasswordWrongException.
        /// A wrong password counts against the account, which is locked when the password strategy's
        /// AllowTryTimes is reached.
        /// </summary>
        public string SignIn(AuthenticationInfo authenticationInfo, AuthenticationClientInfo clientInfo)
        {
            UserModel user = string.IsNullOrEmpty(authenticationInfo.Account) ? null : OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Account == authenticationInfo.Account);
            if (user == null)
            {
                throw new AccountNotFoundException();
            }
            if (user.Status == (int)UserStatus.Lock)
            {
                throw new AccountLockedException();
            }
            if (user.Status == (int)UserStatus.Logoff)
            {
                throw new AccountLogoffException();
            }
            if (authenticationInfo.Password != null || authenticationInfo.DomainIp != null)
            {
                LoginStrategyInfo loginStrategy;
                Instance.SystemManagement.GetLoginStrategy(out loginStrategy);
                string ip = clientInfo?.IP;
                if (loginStrategy.EnableIpFilter && (InAnyRange(ip, loginStrategy.DenyIpRanges)
                    || (loginStrategy.AllowIpRanges != null && loginStrategy.AllowIpRanges.Any(r => !string.IsNullOrWhiteSpace(r)) && !InAnyRange(ip, loginStrategy.AllowIpRanges))))
                {
                    throw new IPDenyExpcetion();
                }
                if (!UserService.IsPasswordRight(user, authenticationInfo.Password))
                {
                    PasswordStrategy strategy;
                    Instance.SystemManagement.GetPasswordStrategy(out strategy);
                    user.PasswordWrongCount++;
                    if (strategy.AllowTryTimes > 0 && user.PasswordWrongCount >= strategy.AllowTryTimes)
                    {
                        user.Status = (int)UserStatus.Lock;
                    }
                    OrgServiceMgr.DataProviderManager.UserDataProvider.Update(user);
                    Instance.LogManagement.InsertLogLogin(user.Account, clientInfo?.IP, clientInfo == null ? 0 : (int)clientInfo.ClientType, LogLoginResult.PasswordWrong);
                    throw new PasswordWrongException();
                }
                if (user.PasswordWrongCount > 0)
                {
                    user.PasswordWrongCount = 0;
                    OrgServiceMgr.DataProviderManager.UserDataProvider.Update(user);
                }
            }
            var signedInUser = new SignedInUserModel
            {
                Token = Guid.NewGuid().ToString("N"),
                UserId = user.ID,
                UserIdentityId = user.IdentityId,
                ClientType = clientInfo == null ? 0 : (int)clientInfo.ClientType,
                ClientId = clientInfo?.ID,
                ClientIP = clientInfo?.IP,
                SignInTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.Insert(signedInUser);
            if (authenticationInfo.Password != null || authenticationInfo.DomainIp != null)
            {
                Instance.LogManagement.InsertLogLogin(user.Account, signedInUser.ClientIP, signedInUser.ClientType, LogLoginResult.Success);
                Instance.LogManagement.InsertLogOperation(signedInUser.Token, LogOperationType.Login, 0, user.Account, 0, null, null);
            }
            return signedInUser.Token;
        }

        /// <summary>
        /// Whether the address lies in one of the ranges ("a.b.c.d", "a.b.c.d-e.f.g.h" or "a.b.c.d/bits"; empty ones
        /// match nothing).
        /// </summary>
        private static bool InAnyRange(string ip, List<string> ranges)
        {
            long address, first, last;
            return ranges != null && RegionIpSegmentManagement.TryParse(ip, out address)
                && ranges.Any(r => RegionIpSegmentManagement.TryParseSegment(r.Trim(), out first, out last) && address >= first && address <= last);
        }

        public UserInfo GetAuthenticatedUser(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            SignedInUserModel signedInUser = OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            if (signedInUser == null)
            {
                return null;
            }
            return OrgServiceMgr.UserService.GetUserById(signedInUser.UserId);
        }

        public bool TryAuthenticateToken(string token)
        {
            return GetAuthenticatedUser(token) != null;
        }

        public bool IsLogin(string token, out int result)
        {
            bool isLogin = TryAuthenticateToken(token);
            result = isLogin ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
            return isLogin;
        }
    }
}
