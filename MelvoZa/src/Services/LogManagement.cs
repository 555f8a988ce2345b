using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Log;
using NHibernate;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sign-in, operation and administration logs, kept in tables LogLogin, LogOperation and LogManagerOptDesc.
    /// Pages are numbered from 1 and list the newest entries first.
    /// </summary>
    public class LogManagement : EDoc2ServiceBase, ILogManagement, IBaseManagement
    {
        /// <summary>
        /// How often the file was downloaded through the publication of the code.
        /// </summary>
        public int GetPublishFileDownloadCount(int fileId, string publishCode)
        {
            return _instance.DataProviderManager.LogOperationDataProvider.QueryCount(l => l.OptSourceId == fileId && l.OptDestName == publishCode && l.OptType == (int)LogOperationType.FileDownload);
        }

        /// <summary>
        /// How often the file was previewed through the publication of the code.
        /// </summary>
        public int GetFilePublishPreviewCount(int fileId, string publishCode)
        {
            return _instance.DataProviderManager.LogOperationDataProvider.QueryCount(l => l.OptSourceId == fileId && l.OptDestName == publishCode && l.OptType == (int)LogOperationType.FilePreview);
        }

        /// <summary>
        /// The number (IdentityId) of the user the token stands for.
        /// </summary>
        public int GetCurUserId(string token, out int userId)
        {
            UserInfo user = OrganizationServiceManager.GetInstance().AuthenticationService.GetAuthenticatedUser(token);
            userId = user == null ? 0 : user.IdentityId;
            return user == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Writes an operation of the user the token stands for (from the address it signed in from) on the source
        /// entry in its parent folder, and to the destination named (such as the publication a file is downloaded from).
        /// Nothing is written for a token that is signed in no more. The entry goes to the search index "filelog" too.
        /// </summary>
        public void InsertLogOperation(string token, LogOperationType optType, int sourceId, string sourceName, int sourceParentId, string sourceParentName, string optContent, string destName = null)
        {
            SignedInUserModel signedIn = _instance.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            UserInfo user = signedIn == null ? null : OrganizationServiceManager.GetInstance().UserService.GetUserById(signedIn.UserId);
            if (user == null)
            {
                return;
            }
            var entry = new LogOperationDataEntity
            {
                OptType = (int)optType,
                OptTime = DateTime.Now,
                OptContent = optContent,
                OptSourceId = sourceId,
                OptSourceName = sourceName,
                OptSourceParentId = sourceParentId,
                OptSourceParentName = sourceParentName,
                OptDestName = destName,
                UserId = user.IdentityId,
                UserRealName = user.Name,
                DeptName = user.MainDepartmentName,
                IP = signedIn.ClientIP
            };
            _instance.DataProviderManager.LogOperationDataProvider.Insert(entry);
            SearchManagement.Index("filelog", entry, e => e.OptId.ToString());
        }

        /// <summary>
        /// The operations that match every condition given: -1 (ids, result, and optType "-1" or empty), an empty
        /// text and DateTime.MinValue leave a condition out; the names match a part; optType is a comma-separated
        /// list of types.
        /// </summary>
        public int GetLogOperationByCondition(string token, int page, int pageSize, ref int pageCount, ref int totalCount, int optId, string destName, int destId, int sourceId, string sourceName, int optResult, string optSourceParentName, DateTime optStart, DateTime optEnd, string optType, int userId, string optContent, ref List<ILogOperation> logOperations)
        {
            if (!OrganizationServiceManager.GetInstance().AuthenticationService.TryAuthenticateToken(token))
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            List<int> types = string.IsNullOrEmpty(optType) || optType == "-1" ? null : optType.Split(',').Select(int.Parse).ToList();
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<LogOperationDataEntity> query = session.Query<LogOperationDataEntity>();
                if (optId != -1) query = query.Where(l => l.OptId == optId);
                if (destId != -1) query = query.Where(l => l.OptDestId == destId);
                if (sourceId != -1) query = query.Where(l => l.OptSourceId == sourceId);
                if (optResult != -1) query = query.Where(l => l.OptResult == optResult);
                if (userId != -1) query = query.Where(l => l.UserId == userId);
                if (!string.IsNullOrEmpty(destName)) query = query.Where(l => l.OptDestName.Contains(destName));
                if (!string.IsNullOrEmpty(sourceName)) query = query.Where(l => l.OptSourceName.Contains(sourceName));
                if (!string.IsNullOrEmpty(optSourceParentName)) query = query.Where(l => l.OptSourceParentName.Contains(optSourceParentName));
                if (!string.IsNullOrEmpty(optContent)) query = query.Where(l => l.OptContent.Contains(optContent));
                if (optStart != DateTime.MinValue) query = query.Where(l => l.OptTime >= optStart);
                if (optEnd != DateTime.MinValue) query = query.Where(l => l.OptTime <= optEnd);
                if (types != null) query = query.Where(l => types.Contains(l.OptType));
                totalCount = query.Count();
                pageCount = PageCount(totalCount, pageSize);
                logOperations = Page(query.OrderByDescending(l => l.OptTime).ThenByDescending(l => l.OptId), page, pageSize).ToList<ILogOperation>();
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page of the operations on the folder (entryType 1: the folder operations, types 4xx) or the file (the
        /// others); realPageSize is the page size used (10 when the one given is not positive).
        /// </summary>
        public int GetDocOperationLogs(string token, int entryType, int entryId, int pageNum, int pageSize, ref int realPageSize, out int totalCount, out List<ILogOperation> logs)
        {
            realPageSize = pageSize > 0 ? pageSize : 10;
            bool folder = entryType == 1;
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<LogOperationDataEntity> query = session.Query<LogOperationDataEntity>().Where(l => l.OptSourceId == entryId && (l.OptType / 100 == 4) == folder);
                totalCount = query.Count();
                logs = Page(query.OrderByDescending(l => l.OptTime).ThenByDescending(l => l.OptId), pageNum, realPageSize).ToList<ILogOperation>();
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page of the operations, with their descriptions, by the users named (a comma-separated list of real
        /// names), on the entries whose name contains fileName, of the types listed (comma-separated); empty leaves a
        /// condition out.
        /// </summary>
        public int GetOptDescLogs(string token, int pageNum, int pageSize, string userRealNames, string fileName, string optTypes, out int totalCount, out List<ILogOptDesc> logs)
        {
            List<string> names = string.IsNullOrEmpty(userRealNames) ? null : userRealNames.Split(',').ToList();
            List<int> types = string.IsNullOrEmpty(optTypes) ? null : optTypes.Split(',').Select(int.Parse).ToList();
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<LogOperationDataEntity> query = session.Query<LogOperationDataEntity>();
                if (names != null) query = query.Where(l => names.Contains(l.UserRealName));
                if (!string.IsNullOrEmpty(fileName)) query = query.Where(l => l.OptSourceName.Contains(fileName));
                if (types != null) query = query.Where(l => types.Contains(l.OptType));
                totalCount = query.Count();
                logs = Page(query.OrderByDescending(l => l.OptTime).ThenByDescending(l => l.OptId), pageNum, pageSize).ToList<ILogOptDesc>();
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Writes a sign-in of the account, in the table and in the search index "signlog".
        /// </summary>
        public void InsertLogLogin(string account, string ip, int clientType, LogLoginResult loginResult)
        {
            var entry = new LogLoginDataEntity
            {
                InstanceId = _instance.Name,
                UserLoginName = account,
                LoginIp = ip,
                ClientType = clientType,
                LoginResult = (int)loginResult,
                LoginTime = DateTime.Now
            };
            _instance.DataProviderManager.LogLoginDataProvider.Insert(entry);
            string userName = OrganizationServiceManager.GetInstance().UserService.GetUserByAccount(account)?.Name;
            SearchManagement.Index("signlog", new { Account = account, UserName = userName, SignInTime = entry.LoginTime, IP = ip, ClientType = clientType, Result = (int)loginResult }, e => entry.LoginId.ToString());
        }

        public int GetAllLoginList(int pageNum, int pageSize, out int pageCount, out int searchCount, out List<ILogLogin> lists)
        {
            return LogSearch(null, new DateTime(1900, 1, 1), new DateTime(9999, 12, 31), -1, pageNum, pageSize, out pageCount, out searchCount, out lists);
        }

        /// <summary>
        /// The sign-ins from startDate up to (not including) endDate whose account contains loginName (any when empty)
        /// and whose result is briefEntry (any when it is -1).
        /// </summary>
        public int LogSearch(string loginName, DateTime startDate, DateTime endDate, int briefEntry, int pageNum, int pageSize, out int pageCount, out int searchCount, out List<ILogLogin> list)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<LogLoginDataEntity> query = session.Query<LogLoginDataEntity>().Where(l => l.LoginTime >= startDate && l.LoginTime < endDate);
                if (!string.IsNullOrEmpty(loginName)) query = query.Where(l => l.UserLoginName.Contains(loginName));
                if (briefEntry != -1) query = query.Where(l => l.LoginResult == briefEntry);
                searchCount = query.Count();
                pageCount = PageCount(searchCount, pageSize);
                list = Page(query.OrderByDescending(l => l.LoginTime).ThenByDescending(l => l.LoginId), pageNum, pageSize).ToList<ILogLogin>();
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Writes an administration operation (Add, Delete or Update) of the user the token stands for in the module.
        /// </summary>
        public void InsertManagerOptLog(string token, string moduleName, string optType, string optDesc)
        {
            UserInfo user = OrganizationServiceManager.GetInstance().AuthenticationService.GetAuthenticatedUser(token);
            _instance.DataProviderManager.LogManagerOptDescDataProvider.Insert(new LogManagerOptDescDataEntity
            {
                Moduel_Name = moduleName,
                Opt_Type = optType,
                Opt_Desc = optDesc,
                Opt_Time = DateTime.Now,
                User_Id = user == null ? 0 : user.IdentityId,
                User_RealName = user?.Name
            });
        }

        /// <summary>
        /// Writes an administration operation of the user: the value before and after it.
        /// </summary>
        public void InsertSystemLog(int userIdentityId, SystemLogOptModuelEnum module, SystemLogOptTypeEnum optType, object oldValue, object newValue)
        {
            UserInfo user = OrganizationServiceManager.GetInstance().UserService.GetUserByIdentityId(userIdentityId);
            _instance.DataProviderManager.LogManagerOptDescDataProvider.Insert(new LogManagerOptDescDataEntity
            {
                Moduel_Name = module.ToString(),
                Opt_Type = optType.ToString(),
                Opt_Desc = JsonConvert.SerializeObject(oldValue) + " -> " + JsonConvert.SerializeObject(newValue),
                Opt_Time = DateTime.Now,
                User_Id = userIdentityId,
                User_RealName = user?.Name
            });
        }

        /// <summary>
        /// The administration operations in the time span, of the module and by the user name when given.
        /// </summary>
        public int GetManagerOptLogs(LogManagerOptDecSearchInfo searchInfo, out int searchTotalCount, out IList<LogManagerOptDesc> logs)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<LogManagerOptDescDataEntity> query = session.Query<LogManagerOptDescDataEntity>().Where(l => l.Opt_Time >= searchInfo.Opt_BeginTime && l.Opt_Time <= searchInfo.Opt_EndTime);
                if (!string.IsNullOrEmpty(searchInfo.Moduel_Name)) query = query.Where(l => l.Moduel_Name == searchInfo.Moduel_Name);
                if (!string.IsNullOrEmpty(searchInfo.User_RealName)) query = query.Where(l => l.User_RealName.Contains(searchInfo.User_RealName));
                searchTotalCount = query.Count();
                query = searchInfo.SortDesc ? query.OrderByDescending(l => l.Opt_Time).ThenByDescending(l => l.Id) : query.OrderBy(l => l.Opt_Time).ThenBy(l => l.Id);
                logs = Page(query, searchInfo.PageNum, searchInfo.PageSize).ToList().Select(l => new LogManagerOptDesc
                {
                    Id = l.Id,
                    Moduel_Name = l.Moduel_Name,
                    Opt_Type = l.Opt_Type,
                    Opt_Desc = l.Opt_Desc,
                    Opt_Time = l.Opt_Time,
                    User_Id = l.User_Id,
                    User_RealName = l.User_RealName
                }).ToList();
            }
            return (int)EDocErrorCode.Success;
        }

        private static int PageCount(int count, int pageSize)
        {
            return pageSize <= 0 ? 0 : (count + pageSize - 1) / pageSize;
        }

        private static IQueryable<T> Page<T>(IQueryable<T> query, int pageNum, int pageSize)
        {
            return query.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize);
        }
    }
}
