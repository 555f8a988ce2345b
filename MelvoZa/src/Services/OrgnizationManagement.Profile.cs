using System;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The token's user changes the details of the own profile; the name only when one is given.
        /// </summary>
        public int ChangeCurrentUserInfo(string token, string realName, string email, int gender, DateTime birthday, string telephone, string mobile, string userFace)
        {
            int result = GetCurrentUserInfo(token, out UserInfo userInfo);
            if (result == (int)EDocErrorCode.Success)
            {
                var users = _instance.DataProviderManager.UserDataProvider;
                UserModel user = users.SelectFirstOrDefault(u => u.IdentityId == userInfo.IdentityId);
                user.Name = string.IsNullOrWhiteSpace(realName) ? user.Name : realName;
                user.Email = email;
                user.Gender = gender;
                user.Birthday = birthday == DateTime.MinValue.Date ? (DateTime?)null : birthday;
                user.Telephone = telephone;
                user.Mobile = mobile;
                users.Update(user);
            }
            return result;
        }
    }
}
