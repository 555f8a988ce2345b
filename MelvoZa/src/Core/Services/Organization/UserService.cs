using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The users of the organisation, kept in table UserModel. A password is stored as the upper-case hex MD5
    /// of the password; wherever a password is given, the password itself or its hex MD5 may be given.
    /// </summary>
    public partial class UserService : EDoc2ServiceBase, IUserService, IBaseService
    {
        private static readonly Regex md5Pattern = new Regex("^[0-9a-fA-F]{32}$");

        private OrganizationServiceManager OrgServiceMgr;

        public UserService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        /// <summary>
        /// The stored form of a password: a 32-digit hex string is taken as the MD5 already made (upper-cased),
        /// anything else is hashed. Null stays null.
        /// </summary>
        internal static string HashPassword(string password)
        {
            if (password == null)
            {
                return null;
            }
            if (md5Pattern.IsMatch(password))
            {
                return password.ToUpperInvariant();
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        public UserInfo GetUserById(string userId)
        {
            return Map(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == userId));
        }

        public UserInfo GetUserByIdentityId(int identityId)
        {
            return Map(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(identityId));
        }

        public UserInfo GetUserByAccount(string account)
        {
            return Map(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Account == account));
        }

        public UserInfo GetUserByEmail(string email)
        {
            return Map(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Email == email));
        }

        public BasicInfo GetBasicInfoByMobile(string mobile)
        {
            return Map(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Mobile == mobile));
        }

        public UserInfo GetAdministrator()
        {
            return GetUserById(OrganizationInitializer.AdministratorId);
        }

        public UserInfo Create(string operatorId, UserCreateInfo info)
        {
            if (string.IsNullOrWhiteSpace(info.Account) || string.IsNullOrWhiteSpace(info.Name))
            {
                throw new OrganizationException("ex_accountEmpty", "The account and the name may not be empty.");
            }
            if (OrgServiceMgr.DataProviderManager.UserDataProvider.QueryCount(u => u.Account == info.Account) > 0)
            {
                throw new OrganizationException("ex_accountRepeat", "The account already exists.");
            }
            return CreateUser(Guid.NewGuid().ToString("N"), UserRole.User, operatorId, info);
        }

        /// <summary>
        /// Writes the user with the given id and role, and the positions it holds; without a main department, the
        /// department of its main position is its main department.
        /// </summary>
        internal UserInfo CreateUser(string userId, UserRole role, string operatorId, UserCreateInfo info)
        {
            string password = info.Password;
            if (string.IsNullOrEmpty(password))
            {
                PasswordStrategy strategy;
                Instance.SystemManagement.GetPasswordStrategy(out strategy);
                password = strategy.DefaultPassword;
            }
            var model = new UserModel
            {
                ID = userId,
                Account = info.Account,
                Name = info.Name,
                Code = info.Code,
                Password = string.IsNullOrEmpty(password) ? null : HashPassword(password),
                Email = info.Email,
                Status = (int)UserStatus.Normal,
                Role = (int)role,
                Gender = (int)info.Gender,
                Birthday = info.Birthday,
                Telephone = info.Telephone,
                Mobile = info.Mobile,
                Fax = info.Fax,
                ExpirationDate = info.ExpirationDate,
                EnableTime = info.EnableTime,
                PasswordLastChangeTime = DateTime.Now,
                EnablePersonFolder = info.EnablePersonFolder,
                MaxFolderSzie = info.MaxFolderSzie,
                MainDepartmentId = info.MainDid ?? (string.IsNullOrEmpty(info.MainPositionId) ? null : OrgServiceMgr.PositionService.GetPositionById(info.MainPositionId)?.DepartmentId),
                MainPositionId = info.MainPositionId,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.UserDataProvider.Insert(model);
            if (info.UserPositions != null)
            {
                foreach (string positionId in info.UserPositions)
                {
                    OrgServiceMgr.DataProviderManager.UserPositionDataProvider.Insert(new UserPositionModel { UserId = userId, PositionId = positionId });
                }
            }
            SetGroups(operatorId, userId, info.UserGroups);
            return GetUserById(userId);
        }

        public IList<GroupInfo> GetGroupList(string userId)
        {
            List<string> groupIds = OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.UserId == userId).Where(m => m.MemberType <= (int)MemberType.User).Select(m => m.GroupId).ToList();
            if (groupIds.Count == 0)
            {
                return new List<GroupInfo>();
            }
            return OrgServiceMgr.DataProviderManager.GroupDataProvider.Query(g => groupIds.Contains(g.ID)).Select(((GroupService)OrgServiceMgr.GroupService).Map).ToList();
        }

        /// <summary>
        /// The ids of the positions the user holds (its main position and the others).
        /// </summary>
        internal List<string> GetPositionIds(UserInfo user)
        {
            List<string> positionIds = OrgServiceMgr.DataProviderManager.UserPositionDataProvider.Query(p => p.UserId == user.ID).Select(p => p.PositionId).ToList();
            if (!string.IsNullOrEmpty(user.MainPositionId) && !positionIds.Contains(user.MainPositionId))
            {
                positionIds.Add(user.MainPositionId);
            }
            return positionIds;
        }

        public void ChangeUserLang(string userId, string lang)
        {
            UserModel model = GetModelById(userId);
            model.Lang = lang;
            OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
        }

        public void ChangePassword(string account, string oldPassword, string newPassword, bool ignoreOldPassword)
        {
            UserModel model = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Account == account);
            if (model == null)
            {
                throw new AccountNotFoundException();
            }
            if (!ignoreOldPassword && !IsPasswordRight(model, oldPassword))
            {
                throw new PasswordWrongException();
            }
            SetPassword(model, newPassword);
        }

        public void ChangePasswordByEmail(string email, string password)
        {
            UserModel model = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Email == email);
            if (model == null)
            {
                throw new AccountNotFoundException();
            }
            SetPassword(model, password);
        }

        public void ChangePasswordForFex(string userId, string newPassword, string oldPassword)
        {
            UserModel model = GetModelById(userId);
            if (!IsPasswordRight(model, oldPassword))
            {
                throw new PasswordWrongException();
            }
            SetPassword(model, newPassword);
        }

        internal static bool IsPasswordRight(UserModel model, string password)
        {
            return model.Password != null && password != null && model.Password == HashPassword(password);
        }

        private void SetPassword(UserModel model, string password)
        {
            string hash = HashPassword(password);
            if (hash == model.Password)
            {
                throw new PasswordRepeatException();
            }
            model.Password = hash;
            model.PasswordLastChangeTime = DateTime.Now;
            model.PasswordWrongCount = 0;
            OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
        }

        private UserModel GetModelById(string userId)
        {
            UserModel model = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == userId);
            if (model == null)
            {
                throw new AccountNotFoundException();
            }
            return model;
        }

        public UserInfo GetUserByIdentityId(int identityId, bool fromCache)
        {
            return GetUserByIdentityId(identityId);
        }

        public UserBasicInfo GetUserBasicInfoById(string userId)
        {
            return MapAs<UserBasicInfo>(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == userId));
        }

        public UserBasicInfo GetUserBasicInfoByIdentityId(int identityId)
        {
            return MapAs<UserBasicInfo>(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(identityId));
        }

        public bool IsUserExisted(int identityId)
        {
            return OrgServiceMgr.DataProviderManager.UserDataProvider.QueryCount(u => u.IdentityId == identityId) > 0;
        }

        /// <summary>
        /// The number of the user the token stands for; 0 when no user has signed in with it.
        /// </summary>
        public int GetCurrentUserIdentityId(string token)
        {
            UserInfo user = OrgServiceMgr.AuthenticationService.GetAuthenticatedUser(token);
            return user == null ? 0 : user.IdentityId;
        }

        /// <summary>
        /// The user the token stands for; null when no user has signed in with it.
        /// </summary>
        public UserBasicInfo GetCurrentUserBasicInfo(string token)
        {
            int identityId = GetCurrentUserIdentityId(token);
            return identityId == 0 ? null : GetUserBasicInfoByIdentityId(identityId);
        }

        /// <summary>
        /// Writes what the administrator changed of the user; the main department follows the main position
        /// when none is given.
        /// </summary>
        public UserInfo ChangeInfo(string operatorId, UserChangeInfo info)
        {
            UserModel model = GetModelById(info.ID);
            if (string.IsNullOrWhiteSpace(info.Name))
            {
                throw new OrganizationException("ex_accountEmpty", "The account and the name may not be empty.");
            }
            string mainDepartmentId = info.MainDid;
            if (string.IsNullOrEmpty(mainDepartmentId) && !string.IsNullOrEmpty(info.MainPositionId))
            {
                PositionInfo position = OrgServiceMgr.PositionService.GetPositionById(info.MainPositionId);
                mainDepartmentId = position == null ? model.MainDepartmentId : position.DepartmentId;
            }
            model.Name = info.Name;
            model.Code = info.Code;
            model.Email = info.Email;
            model.Gender = (int)info.Gender;
            model.Birthday = info.Birthday;
            model.Telephone = info.Telephone;
            model.Mobile = info.Mobile;
            model.Fax = info.Fax;
            model.ExpirationDate = info.ExpirationDate;
            model.EnableTime = info.EnableTime;
            model.Remark = info.Remark;
            model.EnablePersonFolder = info.EnablePersonFolder;
            model.MaxFolderSzie = info.MaxFolderSzie;
            model.MainDepartmentId = mainDepartmentId;
            model.MainPositionId = info.MainPositionId;
            model.Sort = info.Sort;
            OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
            if (info.UserPositions != null)
            {
                foreach (UserPositionDto position in info.UserPositions.Where(p => !string.IsNullOrEmpty(p.PositionId)))
                {
                    OrgServiceMgr.PositionService.AddUsersToPosition(position.PositionId, new[] { model.ID });
                }
            }
            SetGroups(operatorId, model.ID, info.UserGroups);
            return GetUserById(model.ID);
        }

        /// <summary>
        /// Keeps the user's authenticator key and whether the user has set up its app.
        /// </summary>
        public void ChangeSecretKeyAndGaStatus(UserInfo user, bool gaStatus, string secretKey)
        {
            UserModel model = GetModelById(user.ID);
            model.GAStatus = gaStatus;
            model.SecretKey = secretKey;
            OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
        }

        /// <summary>
        /// Locks the users (they can't sign in).
        /// </summary>
        public void Lock(string operatorId, List<string> userIds)
        {
            SetStatus(userIds, UserStatus.Lock);
        }

        /// <summary>
        /// Unlocks the users and forgets their wrong passwords.
        /// </summary>
        public void Unlock(string operatorId, List<string> userIds)
        {
            SetStatus(userIds, UserStatus.Normal);
        }

        /// <summary>
        /// Closes the accounts: they can't sign in and leave the lists; their records stay.
        /// </summary>
        public void Logoffs(string operatorId, List<string> userIds)
        {
            SetStatus(userIds, UserStatus.Logoff);
        }

        /// <summary>
        /// Sets the users' passwords back to the password strategy's default password.
        /// </summary>
        public void ResetPassword(string operatorId, List<string> userIds)
        {
            PasswordStrategy strategy;
            Instance.SystemManagement.GetPasswordStrategy(out strategy);
            foreach (UserModel model in userIds.Select(GetModelByAnyId))
            {
                model.Password = string.IsNullOrEmpty(strategy.DefaultPassword) ? null : HashPassword(strategy.DefaultPassword);
                model.PasswordLastChangeTime = DateTime.Now;
                model.PasswordWrongCount = 0;
                OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
            }
        }

        /// <summary>
        /// The users whose main department is the department (or, recursive, one below it).
        /// </summary>
        public IList<UserInfo> GetUsersInDepartment(string departmentId, bool recursive)
        {
            return GetUserInfos(new OrgQueryInfo { OrgId = departmentId, OrgType = OrganizationType.Department, IsChild = recursive }, 1, int.MaxValue).Info;
        }

        /// <summary>
        /// The users whose name or account starts with (IsStartWith) or holds the search text, skipping start
        /// and taking count of them.
        /// </summary>
        public IList<UserInfo> SearchByName(OrgQueryInfo queryInfo, int start, int count)
        {
            return FindUsers(queryInfo).Skip(start).Take(count).Select(Map).ToList();
        }

        /// <summary>
        /// One page (from 1) of the users that the query finds, by their order and name.
        /// </summary>
        public PageResult<IList<UserInfo>> GetUserInfos(OrgQueryInfo queryInfo, int pageIndex, int pageSize)
        {
            IEnumerable<UserModel> users = FindUsers(queryInfo);
            Func<UserModel, object> key;
            if (UserOrders.TryGetValue(queryInfo.OrderBy, out key))
            {
                users = queryInfo.Descending ? users.OrderByDescending(key) : users.OrderBy(key);
            }
            return Page(users, pageIndex, pageSize);
        }

        /// <summary>
        /// The column of the users that each order of a user list sorts by; the others keep the users' own order.
        /// </summary>
        private static readonly Dictionary<OrganizationOrder, Func<UserModel, object>> UserOrders = new Dictionary<OrganizationOrder, Func<UserModel, object>>
        {
            [OrganizationOrder.Name] = u => u.Name, [OrganizationOrder.UserNameAZAsc] = u => u.Name,
            [OrganizationOrder.Account] = u => u.Account, [OrganizationOrder.UserAccountAZAsc] = u => u.Account,
            [OrganizationOrder.Code] = u => u.Code, [OrganizationOrder.UserNumberAZAsc] = u => u.Code,
            [OrganizationOrder.Email] = u => u.Email, [OrganizationOrder.UserEmailAZAsc] = u => u.Email,
            [OrganizationOrder.Birthday] = u => u.Birthday, [OrganizationOrder.UserBirthday] = u => u.Birthday,
            [OrganizationOrder.ExpirationTime] = u => u.ExpirationDate, [OrganizationOrder.UserEndTimeAZAsc] = u => u.ExpirationDate,
            [OrganizationOrder.Fax] = u => u.Fax, [OrganizationOrder.UserFaxAZAsc] = u => u.Fax,
            [OrganizationOrder.Gender] = u => u.Gender, [OrganizationOrder.UserGenderAZAsc] = u => u.Gender,
            [OrganizationOrder.Mobile] = u => u.Mobile, [OrganizationOrder.UserMobileAZAsc] = u => u.Mobile,
            [OrganizationOrder.Telephone] = u => u.Telephone, [OrganizationOrder.UserTelAZAsc] = u => u.Telephone,
            [OrganizationOrder.Status] = u => u.Status, [OrganizationOrder.UserStatusAZAsc] = u => u.Status,
            [OrganizationOrder.MainPositionId] = u => u.MainPositionId, [OrganizationOrder.UserUserPositionAZAsc] = u => u.MainPositionId,
            [OrganizationOrder.UserDeptIdAZAsc] = u => u.MainDepartmentId, [OrganizationOrder.UserMaxFolderSizeAZAsc] = u => u.MaxFolderSzie
        };

        /// <summary>
        /// All the users whose name or account holds the text, as one page.
        /// </summary>
        public PageResult<IList<UserInfo>> GetUserInfos(string searchContent)
        {
            return GetUserInfos(new OrgQueryInfo { SearchContent = searchContent }, 1, int.MaxValue);
        }

        /// <summary>
        /// One page (from 1) of the users found by their departments, groups, positions, account and name.
        /// </summary>
        public PageResult<IList<UserInfo>> GetUserInfos(OrgWhereInfo whereInfo, int pageIndex, int pageSize)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            IEnumerable<UserModel> users = FindUsers(new OrgQueryInfo { HideAdmin = whereInfo.HideAdmin, IsStartWith = whereInfo.IsStartWith, SearchContent = whereInfo.SearchContent });
            if (whereInfo.DeptIds != null && whereInfo.DeptIds.Length > 0)
            {
                List<string> ids = providers.DepartmentDataProvider.Query(d => whereInfo.DeptIds.Contains(d.IdentityId)).Select(d => d.ID).ToList();
                if (whereInfo.IsChild)
                {
                    ids = ids.SelectMany(OrgServiceMgr.DepartmentService.GetDepartmentIdsWithChildren).ToList();
                }
                users = users.Where(u => ids.Contains(u.MainDepartmentId));
            }
            if (whereInfo.GroupIds != null && whereInfo.GroupIds.Length > 0)
            {
                List<string> groupIds = providers.GroupDataProvider.Query(g => whereInfo.GroupIds.Contains(g.IdentityId)).Select(g => g.ID).ToList();
                List<string> ids = providers.GroupMemberDataProvider.Query(m => groupIds.Contains(m.GroupId)).Select(m => m.UserId).ToList();
                users = users.Where(u => ids.Contains(u.ID));
            }
            if (whereInfo.PositionIds != null && whereInfo.PositionIds.Length > 0)
            {
                List<string> ids = providers.PositionDataProvider.Query(p => whereInfo.PositionIds.Contains(p.IdentityId)).Select(p => p.ID).ToList()
                    .SelectMany(OrgServiceMgr.PositionService.GetUserIdsInPosition).ToList();
                users = users.Where(u => ids.Contains(u.ID));
            }
            if (!string.IsNullOrEmpty(whereInfo.Account))
            {
                users = users.Where(u => Matches(u.Account, whereInfo.Account, whereInfo.IsStartWith));
            }
            if (!string.IsNullOrEmpty(whereInfo.RealName))
            {
                users = users.Where(u => Matches(u.Name, whereInfo.RealName, whereInfo.IsStartWith));
            }
            if (!string.IsNullOrEmpty(whereInfo.OrderBy))
            {
                System.Reflection.PropertyInfo property = typeof(UserModel).GetProperty(whereInfo.OrderBy, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (property != null)
                {
                    users = whereInfo.Descending ? users.OrderByDescending(property.GetValue) : users.OrderBy(property.GetValue);
                }
            }
            return Page(users, pageIndex, pageSize);
        }

        private PageResult<IList<UserInfo>> Page(IEnumerable<UserModel> users, int pageIndex, int pageSize)
        {
            List<UserModel> all = users.ToList();
            pageSize = pageSize > 0 ? pageSize : 10;
            pageIndex = pageIndex > 0 ? pageIndex : 1;
            return new PageResult<IList<UserInfo>>
            {
                Info = all.Skip((int)Math.Min(int.MaxValue, (long)(pageIndex - 1) * pageSize)).Take(pageSize).Select(Map).ToList(),
                Total = all.Count,
                PageSize = pageSize,
                PageCount = (int)((all.Count + (long)pageSize - 1) / pageSize)
            };
        }

        /// <summary>
        /// The users the query finds, ordered by their order and name; closed accounts only when their state is
        /// asked for.
        /// </summary>
        private IEnumerable<UserModel> FindUsers(OrgQueryInfo queryInfo)
        {
            IEnumerable<UserModel> users = OrgServiceMgr.DataProviderManager.UserDataProvider.Select();
            users = queryInfo.Status.HasValue ? users.Where(u => u.Status == (int)queryInfo.Status.Value) : users.Where(u => u.Status != (int)UserStatus.Logoff);
            if (queryInfo.HideAdmin)
            {
                users = users.Where(u => u.Role != (int)UserRole.SystemAdministrator && u.ID != OrganizationInitializer.SystemUserId);
            }
            if (!string.IsNullOrEmpty(queryInfo.Account))
            {
                users = users.Where(u => Matches(u.Account, queryInfo.Account, false));
            }
            if (!string.IsNullOrEmpty(queryInfo.Name))
            {
                users = users.Where(u => Matches(u.Name, queryInfo.Name, false));
            }
            if (queryInfo.StartTime.HasValue || queryInfo.EndTime.HasValue)
            {
                users = users.Where(u => u.CreateTime >= (queryInfo.StartTime ?? DateTime.MinValue) && u.CreateTime <= (queryInfo.EndTime ?? DateTime.MaxValue));
            }
            if (!string.IsNullOrEmpty(queryInfo.SearchContent))
            {
                users = users.Where(u => Matches(u.Name, queryInfo.SearchContent, queryInfo.IsStartWith) || Matches(u.Account, queryInfo.SearchContent, queryInfo.IsStartWith));
            }
            if (!string.IsNullOrEmpty(queryInfo.OrgId))
            {
                List<string> ids;
                switch (queryInfo.OrgType)
                {
                    case OrganizationType.Department:
                        ids = queryInfo.IsChild ? OrgServiceMgr.DepartmentService.GetDepartmentIdsWithChildren(queryInfo.OrgId) : new List<string> { queryInfo.OrgId };
                        users = users.Where(u => ids.Contains(u.MainDepartmentId));
                        break;
                    case OrganizationType.Position:
                        ids = OrgServiceMgr.PositionService.GetUserIdsInPosition(queryInfo.OrgId);
                        users = users.Where(u => ids.Contains(u.ID));
                        break;
                    case OrganizationType.Group:
                        ids = OrgServiceMgr.GroupService.GetUserIdsInGroup(queryInfo.OrgId);
                        users = users.Where(u => ids.Contains(u.ID));
                        break;
                    default:
                        users = users.Where(u => u.ID == queryInfo.OrgId);
                        break;
                }
            }
            return users.OrderBy(u => u.Sort).ThenBy(u => u.Name);
        }

        private static bool Matches(string value, string text, bool startWith)
        {
            return value != null && (startWith ? value.StartsWith(text, StringComparison.OrdinalIgnoreCase) : value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void SetStatus(List<string> userIds, UserStatus status)
        {
            foreach (UserModel model in userIds.Select(GetModelByAnyId))
            {
                model.Status = (int)status;
                model.PasswordWrongCount = 0;
                OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
            }
        }

        /// <summary>
        /// The user with the id, or with the number when the text is one.
        /// </summary>
        private UserModel GetModelByAnyId(string userId)
        {
            int identityId;
            UserModel model = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == userId);
            if (model == null && int.TryParse(userId, out identityId))
            {
                model = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(identityId);
            }
            if (model == null)
            {
                throw new AccountNotFoundException();
            }
            return model;
        }

        private UserInfo Map(UserModel model)
        {
            return MapAs<UserInfo>(model);
        }

        private T MapAs<T>(UserModel model) where T : UserInfo, new()
        {
            if (model == null)
            {
                return null;
            }
            var user = new T
            {
                ID = model.ID,
                IdentityId = model.IdentityId,
                Account = model.Account,
                Name = model.Name,
                Code = model.Code,
                Password = model.Password,
                Email = model.Email,
                Status = (UserStatus)model.Status,
                Role = (UserRole)model.Role,
                Gender = (Gender)model.Gender,
                Birthday = model.Birthday,
                Telephone = model.Telephone,
                Mobile = model.Mobile,
                Fax = model.Fax,
                ExpirationDate = model.ExpirationDate,
                EnableTime = model.EnableTime,
                PasswordLastChangeTime = model.PasswordLastChangeTime,
                PasswordWrongCount = model.PasswordWrongCount,
                Lang = model.Lang,
                EnablePersonFolder = model.EnablePersonFolder,
                MaxFolderSzie = model.MaxFolderSzie,
                MainDepartmentId = model.MainDepartmentId,
                MainPositionId = model.MainPositionId,
                Remark = model.Remark,
                Sort = model.Sort,
                SecretKey = model.SecretKey,
                GAStatus = model.GAStatus,
                SecLevel = model.SecLevel,
                TopPersonalFolderId = model.TopPersonalFolderId,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
            if (!string.IsNullOrEmpty(model.MainDepartmentId))
            {
                DepartmentModel department = OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.ID == model.MainDepartmentId);
                if (department != null)
                {
                    user.MainDepartmentIdentityId = department.IdentityId;
                    user.MainDepartmentName = department.Name;
                }
            }
            if (!string.IsNullOrEmpty(model.MainPositionId))
            {
                PositionModel position = OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ID == model.MainPositionId);
                if (position != null)
                {
                    user.MainPositionIdentityId = position.IdentityId;
                    user.MainPositionName = position.Name;
                }
            }
            return user;
        }

        /// <summary>
        /// The user with the number identityId (null when there is none).
        /// </summary>
        public BasicInfo GetBasicInfo(int identityId)
        {
            return GetUserByIdentityId(identityId);
        }

        public UserInfo GetUserByCode(string code)
        {
            return string.IsNullOrEmpty(code) ? null : Map(OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.Code == code));
        }

        /// <summary>
        /// Makes the users of an import, each on its own; the result names, by account, each user that was refused
        /// (state 1 and the reason) or made (state 0).
        /// </summary>
        public Dictionary<string, ImportUserInfo> ImportUsers(string operatorId, List<UserCreateInfo> users)
        {
            var result = new Dictionary<string, ImportUserInfo>();
            foreach (UserCreateInfo user in users)
            {
                try
                {
                    Create(operatorId, user);
                    result[user.Account ?? string.Empty] = new ImportUserInfo();
                }
                catch (OrganizationException ex)
                {
                    result[user.Account ?? string.Empty] = new ImportUserInfo { state = 1, message = ex.Message };
                }
            }
            return result;
        }

        /// <summary>
        /// One page of the users found, with what their personal space allows.
        /// </summary>
        public PageResult<IList<UserInfoStrategy>> GetStrategyUserInfos(OrgQueryInfo queryInfo, int pageIndex, int pageSize)
        {
            return PageAs(queryInfo, pageIndex, pageSize, (model, info) => new UserInfoStrategy
            {
                MaxFolderSzie = model.MaxFolderSzie,
                Share = GetStrategyFlag(model.ID, "IsShare") == (int)ShareFolderEnum.Enable,
                outgoing = GetStrategyFlag(model.ID, "IsOutgoing") == (int)ShareFolderEnum.Enable
            });
        }

        /// <summary>
        /// One page of the users found, with the name of their security level.
        /// </summary>
        public PageResult<IList<UserInfoExt>> GetSecLevelUserInfos(OrgQueryInfo queryInfo, int pageIndex, int pageSize)
        {
            List<MelvoZa.Document.SecLevel> levels = null;
            Instance.DocumentManagement.GetSecLevelList(ref levels);
            return PageAs(queryInfo, pageIndex, pageSize, (model, info) => new UserInfoExt
            {
                SecLevelName = (levels ?? new List<MelvoZa.Document.SecLevel>()).Where(l => l.SecLevelId == info.SecLevel).Select(l => l.SecLevelName).FirstOrDefault()
            });
        }

        private PageResult<IList<T>> PageAs<T>(OrgQueryInfo queryInfo, int pageIndex, int pageSize, Func<UserModel, UserInfo, T> make) where T : UserInfo
        {
            PageResult<IList<UserInfo>> page = GetUserInfos(queryInfo, pageIndex, pageSize);
            var rows = new List<T>();
            foreach (UserInfo info in page.Info)
            {
                T row = make(GetModelById(info.ID), info);
                foreach (System.Reflection.PropertyInfo property in typeof(UserInfo).GetProperties().Where(p => p.CanWrite && p.CanRead))
                {
                    property.SetValue(row, property.GetValue(info));
                }
                rows.Add(row);
            }
            return new PageResult<IList<T>> { Info = rows, Total = page.Total, PageSize = page.PageSize };
        }
    }
}
