using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Sign-in checks, sign-out and what the clients of the sign-in keep (see AuthenticationService).
    /// </summary>
    public partial interface IAuthenticationService
    {
        void LogoffOnlineUsers(string token, UserInfo operatorInfo);

        bool SignInNotToken(AuthenticationInfo authenticationInfo, AuthenticationClientInfo clientInfo);

        UserInfo AuthenticateToken(string token);

        AuthenticationClientType GetClientType(string token);

        void SignOut(string token);

        DateTime GetExpiredTime(string token, ref int forceLogoffMinutes);

        bool ResetToken(string token, ref int forceLogoffMinutes);

        void CreateMulticontrol(MulticontrolInfo info);

        void DeleteMulticontrol(int id);

        MulticontrolInfo SelectMulticontrolById(int id);

        void UpdateMulticontrol(MulticontrolInfo info);

        IList<MulticontrolInfo> SelectMulticontrol(AuthenticationClientType clientType, string title, int pageNum, int pageSize, out int totalCount);

        int TestIntegrateAuth(string account, string password, string template, string ip, out string wrongCount);

        IList<ADServerInfo> GetSyncConfigInfos();

        void CreateAppintegration(AppintegrationInfo info);

        AppintegrationInfo GetAppintegrationInfoById(string id);

        void UpdateAppintegration(AppintegrationInfo info);

        IList<AppintegrationInfo> GetAppintegrationInfos();

        void DeleteAppintegration(string id, string token);

        IList<LogDumpInfo> GetLogDumpInfos(LogDumpSearchInfo searchInfo, ref int totalCount);

        LogDumpInfo GetLogDump(string id);

        List<LogDumpInfo> GetLogDumpList();

        void DeleteLogDump(string id);

        void DeleteLogDumpAll();
    }
}
