using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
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
        /// The user the token stands for; throws InvalidTokenException when the token is not signed in.
        /// </summary>
        /// <summary>
        /// The kind of client the token was signed in with (the default when no one is signed in with it).
        /// </summary>
        public AuthenticationClientType GetClientType(string token)
        {
            SignedInUserModel session = string.IsNullOrEmpty(token) ? null : OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            return session == null ? default(AuthenticationClientType) : (AuthenticationClientType)session.ClientType;
        }

        public UserInfo AuthenticateToken(string token)
        {
            return GetAuthenticatedUser(token) ?? throw new InvalidTokenException();
        }

        /// <summary>
        /// Ends the sign-in of the token.
        /// </summary>
        public void SignOut(string token)
        {
            Instance.EDoc2Managers.SignedInUserManager.Remove(token);
        }

        /// <summary>
        /// When the token's sign-in ends: its sign-in time and the login strategy's session duration (minutes,
        /// given back in forceLogoffMinutes); DateTime.MinValue when it doesn't end or the token is not signed in.
        /// </summary>
        /// <summary>
        /// Signs out a session that the administrator picked from the list of signed-in users.
        /// </summary>
        public void LogoffOnlineUsers(string token, UserInfo operatorInfo)
        {
            SignOut(token);
        }

        public DateTime GetExpiredTime(string token, ref int forceLogoffMinutes)
        {
            SignedInUserModel session = string.IsNullOrEmpty(token) ? null : OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            int duration = GetSessionDuration();
            if (session == null || duration <= 0)
            {
                return DateTime.MinValue;
            }
            forceLogoffMinutes = duration;
            return session.SignInTime.AddMinutes(duration);
        }

        /// <summary>
        /// Whether the token is signed in; when sessions end after a time, the token's time starts again now.
        /// </summary>
        public bool ResetToken(string token, ref int forceLogoffMinutes)
        {
            SignedInUserModel session = string.IsNullOrEmpty(token) ? null : OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            if (session == null)
            {
                return false;
            }
            int duration = GetSessionDuration();
            if (duration > 0)
            {
                session.SignInTime = DateTime.Now;
                OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.Update(session);
                forceLogoffMinutes = duration;
            }
            return true;
        }

        private int GetSessionDuration()
        {
            LoginStrategyInfo strategy;
            Instance.SystemManagement.GetLoginStrategy(out strategy);
            return strategy.SessionDuration;
        }

        public void CreateMulticontrol(MulticontrolInfo info)
        {
            var model = new MulticontrolModel { CreateTime = DateTime.Now };
            CopyMulticontrol(info, model);
            OrgServiceMgr.DataProviderManager.MulticontrolDataProvider.Insert(model);
        }

        public void DeleteMulticontrol(int id)
        {
            OrgServiceMgr.DataProviderManager.MulticontrolDataProvider.DeleteByPrimaryKeys(id);
        }

        public MulticontrolInfo SelectMulticontrolById(int id)
        {
            return MapMulticontrol(OrgServiceMgr.DataProviderManager.MulticontrolDataProvider.SelectByPrimaryKeys(id));
        }

        public void UpdateMulticontrol(MulticontrolInfo info)
        {
            MulticontrolModel model = OrgServiceMgr.DataProviderManager.MulticontrolDataProvider.SelectByPrimaryKeys(info.ID);
            CopyMulticontrol(info, model);
            OrgServiceMgr.DataProviderManager.MulticontrolDataProvider.Update(model);
        }

        /// <summary>
        /// One page (from 1) of the controls of the kind of client whose member's name holds the title.
        /// </summary>
        public IList<MulticontrolInfo> SelectMulticontrol(AuthenticationClientType clientType, string title, int pageNum, int pageSize, out int totalCount)
        {
            int type = (int)clientType;
            List<MulticontrolModel> found = OrgServiceMgr.DataProviderManager.MulticontrolDataProvider.Query(m => m.ClientType == type)
                .Where(m => string.IsNullOrEmpty(title) || (m.MemberName ?? string.Empty).Contains(title)).OrderBy(m => m.ID).ToList();
            totalCount = found.Count;
            return found.Skip(Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize).Select(MapMulticontrol).ToList();
        }

        private static void CopyMulticontrol(MulticontrolInfo info, MulticontrolModel model)
        {
            model.IsOpen = info.IsOpen;
            model.ClientType = (int)info.ClientType;
            model.MemberId = info.MemberId;
            model.MemberType = info.MemberType;
            model.MemberName = info.MemberName;
        }

        private static MulticontrolInfo MapMulticontrol(MulticontrolModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new MulticontrolInfo
            {
                ID = model.ID,
                IsOpen = model.IsOpen,
                ClientType = (AuthenticationClientType)model.ClientType,
                MemberId = model.MemberId,
                MemberType = model.MemberType,
                MemberName = model.MemberName,
                CreateTime = model.CreateTime
            };
        }

        /// <summary>
        /// Tests a sign-in through an integration template. A plain stand-in for the outside sign-in service
        /// (a directory server), which is not here: the account and password are checked against the users kept
        /// here, with no sign-in made and no wrong password counted. Answers 0 when they match an account that
        /// may sign in, 1 otherwise; wrongCount is the number of wrong passwords the account has given.
        /// </summary>
        public int TestIntegrateAuth(string account, string password, string template, string ip, out string wrongCount)
        {
            UserModel user = string.IsNullOrEmpty(account) ? null : OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Account == account);
            wrongCount = (user?.PasswordWrongCount ?? 0).ToString();
            bool right = user != null && user.Status == (int)UserStatus.Normal && UserService.IsPasswordRight(user, password);
            return right ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// The directory servers that users are synchronised from and sign in through (the login strategy's).
        /// </summary>
        public IList<ADServerInfo> GetSyncConfigInfos()
        {
            LoginStrategyInfo strategy;
            Instance.SystemManagement.GetLoginStrategy(out strategy);
            return strategy.ADServers ?? new List<ADServerInfo>();
        }

        /// <summary>
        /// Keeps the application and signs its token in as its user.
        /// </summary>
        public void CreateAppintegration(AppintegrationInfo info)
        {
            var model = new AppintegrationModel { ID = Guid.NewGuid().ToString("N"), CreateTime = DateTime.Now, Creator = info.Creator };
            CopyAppintegration(info, model);
            SignInAppintegration(model);
            OrgServiceMgr.DataProviderManager.AppintegrationDataProvider.Insert(model);
        }

        public AppintegrationInfo GetAppintegrationInfoById(string id)
        {
            return MapAppintegration(OrgServiceMgr.DataProviderManager.AppintegrationDataProvider.SelectByPrimaryKeys(id));
        }

        public void UpdateAppintegration(AppintegrationInfo info)
        {
            AppintegrationModel model = OrgServiceMgr.DataProviderManager.AppintegrationDataProvider.SelectByPrimaryKeys(info.ID);
            CopyAppintegration(info, model);
            SignInAppintegration(model);
            OrgServiceMgr.DataProviderManager.AppintegrationDataProvider.Update(model);
        }

        public IList<AppintegrationInfo> GetAppintegrationInfos()
        {
            return OrgServiceMgr.DataProviderManager.AppintegrationDataProvider.Select().OrderBy(a => a.CreateTime).Select(MapAppintegration).ToList();
        }

        public void DeleteAppintegration(string id, string token)
        {
            OrgServiceMgr.DataProviderManager.AppintegrationDataProvider.DeleteByPrimaryKeys(id);
        }

        /// <summary>
        /// Signs the application's token in as its user, when it is not signed in yet.
        /// </summary>
        private void SignInAppintegration(AppintegrationModel model)
        {
            UserInfo user = OrgServiceMgr.UserService.GetUserById(model.UserId);
            if (user == null)
            {
                throw new AccountNotFoundException();
            }
            if (OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(model.Token) == null)
            {
                OrgServiceMgr.DataProviderManager.SignedInUserDataProvider.Insert(new SignedInUserModel
                {
                    Token = model.Token,
                    UserId = user.ID,
                    UserIdentityId = user.IdentityId,
                    ClientType = (int)AuthenticationClientType.Server,
                    ClientIP = model.AppIp,
                    SignInTime = DateTime.Now
                });
            }
        }

        private static void CopyAppintegration(AppintegrationInfo info, AppintegrationModel model)
        {
            model.Appid = info.Appid;
            model.AppName = info.AppName;
            model.AppIp = info.AppIp;
            model.Account = info.Account;
            model.UserId = info.UserId;
            model.Token = info.Token;
            model.EnableWeb = info.EnableWeb;
            model.Remark = info.Remark;
        }

        private static AppintegrationInfo MapAppintegration(AppintegrationModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new AppintegrationInfo
            {
                ID = model.ID,
                Appid = model.Appid,
                AppName = model.AppName,
                AppIp = model.AppIp,
                Account = model.Account,
                UserId = model.UserId,
                Token = model.Token,
                EnableWeb = model.EnableWeb,
                Remark = model.Remark,
                Creator = model.Creator,
                CreateTime = model.CreateTime
            };
        }

        /// <summary>
        /// One page (from 1) of the log dumps of the user (all users when none is given), of the client type
        /// (-1 for all) and made in the time range (when both ends are given), newest first.
        /// </summary>
        public IList<LogDumpInfo> GetLogDumpInfos(LogDumpSearchInfo searchInfo, ref int totalCount)
        {
            List<LogDumpModel> found = OrgServiceMgr.DataProviderManager.LogDumpDataProvider.Select()
                .Where(d => string.IsNullOrEmpty(searchInfo.UserId) || d.UserId == searchInfo.UserId)
                .Where(d => searchInfo.ClientTypeId == -1 || d.ClientType == searchInfo.ClientTypeId)
                .Where(d => !searchInfo.LastStartTime.HasValue || !searchInfo.LastEndTime.HasValue || (d.LogDumpCreateTime >= searchInfo.LastStartTime && d.LogDumpCreateTime <= searchInfo.LastEndTime))
                .OrderByDescending(d => d.LogDumpCreateTime).ToList();
            totalCount = found.Count;
            return found.Skip(Math.Max(searchInfo.pageNum - 1, 0) * searchInfo.pageSize).Take(searchInfo.pageSize).Select(MapLogDump).ToList();
        }

        public LogDumpInfo GetLogDump(string id)
        {
            return MapLogDump(OrgServiceMgr.DataProviderManager.LogDumpDataProvider.SelectByPrimaryKeys(id));
        }

        public List<LogDumpInfo> GetLogDumpList()
        {
            return OrgServiceMgr.DataProviderManager.LogDumpDataProvider.Select().Select(MapLogDump).ToList();
        }

        public void DeleteLogDump(string id)
        {
            OrgServiceMgr.DataProviderManager.LogDumpDataProvider.DeleteByPrimaryKeys(id);
        }

        public void DeleteLogDumpAll()
        {
            OrgServiceMgr.DataProviderManager.LogDumpDataProvider.UpdateBYHQL("delete from LogDumpModel", null);
        }

        private LogDumpInfo MapLogDump(LogDumpModel model)
        {
            if (model == null)
            {
                return null;
            }
            UserInfo user = OrgServiceMgr.UserService.GetUserById(model.UserId);
            return new LogDumpInfo
            {
                LogDumpId = model.LogDumpId,
                UserName = user?.Name,
                UserAccount = user?.Account,
                LogDumpCreateTime = model.LogDumpCreateTime,
                LogDumType = model.LogDumType,
                FileName = model.FileName,
                FilePath = model.FilePath
            };
        }
    }
}
