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

        public UserInfo GetAdministrator()
        {
            return GetUserById(OrganizationInitializer.AdministratorId);
        }

        public UserInfo Create(string operatorId, UserCreateInfo info)
        {
            if (OrgServiceMgr.DataProviderManager.UserDataProvider.QueryCount(u => u.Account == info.Account) > 0)
            {
                throw new OrganizationException("ex_accountRepeat", "The account already exists.");
            }
            return CreateUser(Guid.NewGuid().ToString("N"), UserRole.User, operatorId, info);
        }

        /// <summary>
        /// Writes the user with the given id and role, and the positions it holds.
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
                Telephone = info.Telephone,
                Mobile = info.Mobile,
                Fax = info.Fax,
                ExpirationDate = info.ExpirationDate,
                EnableTime = info.EnableTime,
                PasswordLastChangeTime = DateTime.Now,
                EnablePersonFolder = info.EnablePersonFolder,
                MaxFolderSzie = info.MaxFolderSzie,
                MainDepartmentId = info.MainDid,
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
            return GetUserById(userId);
        }

        public IList<GroupInfo> GetGroupList(string userId)
        {
            List<string> groupIds = OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.UserId == userId).Select(m => m.GroupId).ToList();
            if (groupIds.Count == 0)
            {
                return new List<GroupInfo>();
            }
            return OrgServiceMgr.DataProviderManager.GroupDataProvider.Query(g => groupIds.Contains(g.ID)).Select(GroupService.Map).ToList();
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

        private UserInfo Map(UserModel model)
        {
            if (model == null)
            {
                return null;
            }
            var user = new UserInfo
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
    }
}
