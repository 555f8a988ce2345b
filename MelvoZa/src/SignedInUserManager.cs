using System.Linq;
using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// The tokens of signed-in users (table SignedInUserModel).
    /// </summary>
    public class SignedInUserManager
    {
        private readonly IEDoc2Instance instance;

        public SignedInUserManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The number (IdentityId) of the user the token stands for; 0 when no signed-in user has the token.
        /// </summary>
        public int GetSignedInUserId(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return 0;
            }
            SignedInUserModel signedInUser = instance.DataProviderManager.SignedInUserDataProvider.SelectByPrimaryKeys(token);
            return signedInUser == null ? 0 : signedInUser.UserIdentityId;
        }

        /// <summary>
        /// The user the token stands for; null when no signed-in user has the token.
        /// </summary>
        public Dto.Org.UserInfo GetSignedInUser(string token)
        {
            int userId = GetSignedInUserId(token);
            return userId == 0 ? null : OrgServiceFactory.UserService.GetUserByIdentityId(userId);
        }

        /// <summary>
        /// The account of the user the token stands for; empty when no signed-in user has the token.
        /// </summary>
        public string GetSignedInUserLoginName(string token)
        {
            int userId = GetSignedInUserId(token);
            UserModel user = userId == 0 ? null : instance.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.IdentityId == userId);
            return user == null ? string.Empty : user.Account;
        }

        /// <summary>
        /// The tokens of all who are signed in.
        /// </summary>
        public System.Collections.Generic.List<string> GetOnlineUserToke()
        {
            return instance.DataProviderManager.SignedInUserDataProvider.Select().Select(u => u.Token).ToList();
        }

        /// <summary>
        /// Ends the token's sign-in.
        /// </summary>
        public void Remove(string token)
        {
            if (!string.IsNullOrEmpty(token))
            {
                instance.DataProviderManager.SignedInUserDataProvider.DeleteByPrimaryKeys(token);
            }
        }
    }
}
