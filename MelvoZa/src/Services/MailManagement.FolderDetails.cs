using MelvoZa.Common;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class MailManagement
    {
        /// <summary>
        /// Mails each user of the members ("id,type;...") who has an address the link to the folder (entryType 1) or
        /// file (2) with the sender's words, through the instance's mail server; nothing is sent when none is set.
        /// </summary>
        public int SendInnerLinkMail(string token, int entryId, int entryType, string userInfo, string message)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo sender);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            var documents = (DocumentManagement)_instance.DocumentManagement;
            string entryName = documents.EntryName(entryId, entryType, out int parentId, out string parentName);
            foreach (UserInfo user in documents.MemberUsers(userInfo))
            {
                if (!string.IsNullOrEmpty(user.Email))
                {
                    _instance.TeamManagement.SendValidateCode(user.Email, sender.Name, entryName, message, out string errMsg);
                }
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
