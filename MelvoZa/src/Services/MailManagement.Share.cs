using System.Linq;
using System.Net;
using MelvoZa.Common;
using MelvoZa.Share;

namespace MelvoZa.Services
{
    public partial class MailManagement
    {
        /// <summary>
        /// Mails each user of the share's members who has an address the share: its maker's words (ShareName), its files
        /// and folders and its time, from its maker through the instance's mail server; Unsuccessful when the mail
        /// can't be sent.
        /// </summary>
        public int SendShareMail(EDoc2Share share)
        {
            var documents = (DocumentManagement)_instance.DocumentManagement;
            string[] to = documents.MemberUsers(string.Join(";", share.EDoc2ShareMemberList.Select(m => m.MemberId + "," + m.MemberType)))
                .Where(u => !string.IsNullOrEmpty(u.Email)).Select(u => u.Email).ToArray();
            if (to.Length == 0)
            {
                return (int)EDocErrorCode.Success;
            }
            string names = string.Join(", ", share.EDoc2ShareDocList.Select(d => documents.EntryName(d.EntryId, d.EntryType, out int parentId, out string parentName)));
            string body = "<p>" + WebUtility.HtmlEncode(share.ShareName) + "</p><p>" + WebUtility.HtmlEncode(names) + "</p><p>"
                + share.ShareBeginTime.ToString("yyyy-MM-dd HH:mm") + " - " + share.ShareEndTime.ToString("yyyy-MM-dd HH:mm") + "</p>";
            return SendHtmlMail(share.UserName, to, share.UserName + ": " + names, body);
        }
    }
}
