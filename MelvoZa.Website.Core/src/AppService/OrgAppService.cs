using System;
using MelvoZa.Dto.Common;
using MelvoZa.Dto.Org;
using MelvoZa.IAppService.Model;
using MelvoZa.Website;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The organisation's answers in the form the application services give them.
    /// </summary>
    public class OrgAppService
    {
        /// <summary>
        /// Whether the token is signed in.
        /// </summary>
        public Result<bool> CheckUserTokenValidity(string token)
        {
            return new Result<bool>(((int)ResultCode.Success).ToString())
            {
                Data = WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token)
            };
        }

        /// <summary>
        /// Signs the account in; its token is the Data. The password is checked, unless it is the credential the user
        /// service keeps for the account (a caller that read the user, as a sign-in through WeChat does).
        /// </summary>
        public Result<string> UserLogin(UserLoginDto login)
        {
            UserInfo user = OrgServiceFactory.UserService.GetUserByAccount(login.UserName);
            bool kept = user != null && user.Password == login.Password;
            var authInfo = new AuthenticationInfo { Account = login.UserName, Password = kept ? null : login.Password, DomainIp = string.IsNullOrEmpty(login.DomainIp) ? null : login.DomainIp };
            var clientInfo = new AuthenticationClientInfo { ID = login.DeviceId, IP = login.UserHostAddress, ClientType = (AuthenticationClientType)int.Parse(login.ClientType ?? "0") };
            try
            {
                return new Result<string>(((int)ResultCode.Success).ToString()) { Data = OrgServiceFactory.AuthenticationService.SignIn(authInfo, clientInfo) };
            }
            catch (Exception ex)
            {
                return new Result<string>(((int)ResultCode.Default).ToString()) { Message = ex.Message };
            }
        }
    }
}
