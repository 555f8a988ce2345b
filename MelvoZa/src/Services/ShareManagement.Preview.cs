using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    public partial class ShareManagement
    {
        /// <summary>
        /// Whether the share (its id as the share code) lets the user preview the file now.
        /// </summary>
        public bool IsMatchSharePermission(int fileId, string shareCode, string token)
        {
            int.TryParse(shareCode, out int shareId);
            HashSharePermission(token, shareId, (int)ShareOptionMask.AccessShareDetail, fileId, out bool result);
            return result;
        }

        /// <summary>
        /// Whether the signed-in user's security level reaches the file's (securityLevelId): its degree is as high or
        /// higher. A file without a level matches; a user without one stands at degree 0.
        /// </summary>
        public bool IsMatchSecStrategy(int securityLevelId, string token)
        {
            _instance.DocumentManagement.GetSecLevelById(token, securityLevelId, out SecLevel fileLevel);
            if (fileLevel == null)
            {
                return true;
            }
            _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            SecLevel userLevel = null;
            if (user != null)
            {
                _instance.DocumentManagement.GetSecLevelById(token, user.SecLevel, out userLevel);
            }
            return (userLevel == null ? 0 : userLevel.SecLevelDegree) >= fileLevel.SecLevelDegree;
        }
    }
}
