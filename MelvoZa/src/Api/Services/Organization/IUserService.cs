using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The users of the organisation. Where a list of user ids is taken, an id may also be the user's number.
    /// </summary>
    public partial interface IUserService
    {
        UserInfo GetUserById(string userId);

        UserInfo GetUserByIdentityId(int identityId);

        /// <summary>
        /// The user with the number; the user is read from the database each time, so fromCache changes nothing.
        /// </summary>
        UserInfo GetUserByIdentityId(int identityId, bool fromCache);

        UserInfo GetUserByAccount(string account);

        UserInfo GetUserByEmail(string email);

        UserBasicInfo GetUserBasicInfoById(string userId);

        UserBasicInfo GetUserBasicInfoByIdentityId(int identityId);

        bool IsUserExisted(int identityId);

        int GetCurrentUserIdentityId(string token);

        UserBasicInfo GetCurrentUserBasicInfo(string token);

        /// <summary>
        /// The administrator (role SystemAdministrator, account from setting "Admin:Account").
        /// </summary>
        UserInfo GetAdministrator();

        UserInfo Create(string operatorId, UserCreateInfo info);

        UserInfo ChangeInfo(string operatorId, UserChangeInfo info);

        void ChangeSecretKeyAndGaStatus(UserInfo user, bool gaStatus, string secretKey);

        void Lock(string operatorId, List<string> userIds);

        void Unlock(string operatorId, List<string> userIds);

        void Logoffs(string operatorId, List<string> userIds);

        void ResetPassword(string operatorId, List<string> userIds);

        /// <summary>
        /// The groups the user is in.
        /// </summary>
        IList<GroupInfo> GetGroupList(string userId);

        IList<UserInfo> GetUsersInDepartment(string departmentId, bool recursive);

        IList<UserInfo> SearchByName(OrgQueryInfo queryInfo, int start, int count);

        PageResult<IList<UserInfo>> GetUserInfos(string searchContent);

        PageResult<IList<UserInfo>> GetUserInfos(OrgQueryInfo queryInfo, int pageIndex, int pageSize);

        PageResult<IList<UserInfo>> GetUserInfos(OrgWhereInfo whereInfo, int pageIndex, int pageSize);

        void ChangeUserLang(string userId, string lang);

        void ChangePassword(string account, string oldPassword, string newPassword, bool ignoreOldPassword);

        void ChangePasswordByEmail(string email, string password);

        void ChangePasswordForFex(string userId, string newPassword, string oldPassword);

        BasicInfo GetBasicInfo(int identityId);

        BasicInfo GetBasicInfoByMobile(string mobile);

        UserInfo GetUserByCode(string code);

        Dictionary<string, ImportUserInfo> ImportUsers(string operatorId, List<UserCreateInfo> users);

        PageResult<IList<UserInfoStrategy>> GetStrategyUserInfos(OrgQueryInfo queryInfo, int pageIndex, int pageSize);

        PageResult<IList<UserInfoExt>> GetSecLevelUserInfos(OrgQueryInfo queryInfo, int pageIndex, int pageSize);
    }
}
