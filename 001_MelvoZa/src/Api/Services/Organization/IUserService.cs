using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The users of the organisation.
    /// </summary>
    public interface IUserService
    {
        UserInfo GetUserById(string userId);

        UserInfo GetUserByIdentityId(int identityId);

        System.Collections.Concurrent.ConcurrentDictionary<int, BasicInfo> GetBasicInfos(List<int> identityIds);

        UserInfo GetUserByAccount(string account);

        UserInfo GetUserByEmail(string email);

        /// <summary>
        /// The administrator (role SystemAdministrator, account from setting "Admin:Account").
        /// </summary>
        UserInfo GetAdministrator();

        UserInfo Create(string operatorId, UserCreateInfo info);

        /// <summary>
        /// The groups the user is in.
        /// </summary>
        IList<GroupInfo> GetGroupList(string userId);

        void ChangeUserLang(string userId, string lang);

        void ChangePassword(string account, string oldPassword, string newPassword, bool ignoreOldPassword);

        void ChangePasswordByEmail(string email, string password);

        void ChangePasswordForFex(string userId, string newPassword, string oldPassword);
    }
}
