using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Sign-in checks without a token, sign-out, and what the clients of the sign-in keep: sign-in expiry,
    /// multi-client controls, integrated applications, synchronisation settings and client log dumps.
    /// </summary>
    public partial class AuthenticationService
    {
        /// <summary>
        /// Whether the account may sign in with what is given; no token is left behind.
        /// </summary>
        public bool SignInNotToken(AuthenticationInfo authenticationInfo, AuthenticationClientInfo clientInfo)
        {
            try
            {
                SignOut(SignIn(authenticationInfo, clientInfo));
                return true;
            }
            catch (OrganizationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Ends the sign-in of the token.
        /// </summary>
        public void SignOut(string token)
        {
            Instance.EDoc2Managers.SignedInUserManager.Remove(token);
        }

        public DateTime GetExpiredTime(string token, ref int forceLogoffMinutes)
        {
            throw new NotImplementedException();
        }

        public bool ResetToken(string token, ref int forceLogoffMinutes)
        {
            throw new NotImplementedException();
        }

        public void CreateMulticontrol(MulticontrolInfo info)
        {
            throw new NotImplementedException();
        }

        public void DeleteMulticontrol(int id)
        {
            throw new NotImplementedException();
        }

        public MulticontrolInfo SelectMulticontrolById(int id)
        {
            throw new NotImplementedException();
        }

        public void UpdateMulticontrol(MulticontrolInfo info)
        {
            throw new NotImplementedException();
        }

        public IList<MulticontrolInfo> SelectMulticontrol(AuthenticationClientType clientType, string title, int pageNum, int pageSize, out int totalCount)
        {
            throw new NotImplementedException();
        }

        public int TestIntegrateAuth(string account, string password, string template, string ip, out string wrongCount)
        {
            throw new NotImplementedException();
        }

        public IList<ADServerInfo> GetSyncConfigInfos()
        {
            throw new NotImplementedException();
        }

        public void CreateAppintegration(AppintegrationInfo info)
        {
            throw new NotImplementedException();
        }

        public AppintegrationInfo GetAppintegrationInfoById(string id)
        {
            throw new NotImplementedException();
        }

        public void UpdateAppintegration(AppintegrationInfo info)
        {
            throw new NotImplementedException();
        }

        public IList<AppintegrationInfo> GetAppintegrationInfos()
        {
            throw new NotImplementedException();
        }

        public void DeleteAppintegration(string id, string token)
        {
            throw new NotImplementedException();
        }

        public IList<LogDumpInfo> GetLogDumpInfos(LogDumpSearchInfo searchInfo, ref int totalCount)
        {
            throw new NotImplementedException();
        }

        public LogDumpInfo GetLogDump(string id)
        {
            throw new NotImplementedException();
        }

        public List<LogDumpInfo> GetLogDumpList()
        {
            throw new NotImplementedException();
        }

        public void DeleteLogDump(string id)
        {
            throw new NotImplementedException();
        }

        public void DeleteLogDumpAll()
        {
            throw new NotImplementedException();
        }
    }
}
