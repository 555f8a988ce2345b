using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa.Website
{
    /// <summary>
    /// Acts as the owner of a publication or share for visitors who come with its code.
    /// </summary>
    public static class ImpersonationHelper
    {
        /// <summary>
        /// A token of the user who published under the code (empty when no publication has it).
        /// </summary>
        public static int ImpersonatePublish(string code, string ip, out string token)
        {
            token = string.Empty;
            IEDoc2FilePublish publish;
            int result = WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out publish);
            if (publish == null)
            {
                return result;
            }
            return WebsiteUtility.Instance.OrgnizationManagement.Impersonate(publish.UserId, ip, MelvoZa.Common.ImpersonateHelper.GetAccessToken(), out token);
        }

        /// <summary>
        /// A token of the user who shared under the code, the share's id (empty when no share has it).
        /// </summary>
        public static int ImpersonateShare(string code, string ip, out string token)
        {
            token = string.Empty;
            int.TryParse(code, out int shareId);
            int result = WebsiteUtility.Instance.ShareManagement.GetShareById(null, shareId, out MelvoZa.Share.EDoc2Share share);
            if (share == null)
            {
                return result;
            }
            return WebsiteUtility.Instance.OrgnizationManagement.Impersonate(share.UserId, ip, MelvoZa.Common.ImpersonateHelper.GetAccessToken(), out token);
        }

        /// <summary>
        /// A token of the user who sent the file by the mail of that code, and the file as the mail carries it.
        /// </summary>
        public static int ImpersonateMail(string code, int fileId, string ip, out string token, out MelvoZa.Mail.SendFileAttachment fileAttachment)
        {
            token = string.Empty;
            fileAttachment = null;
            int result = WebsiteUtility.Instance.MailManagement.GetFileEmailInfoByCode(null, code, out MelvoZa.Mail.SendFileMailMessage mail);
            if (mail == null)
            {
                return result;
            }
            WebsiteUtility.Instance.MailManagement.GetSendFileAttachmentList(null, code, out List<MelvoZa.Mail.SendFileAttachment> attachments);
            fileAttachment = attachments.FirstOrDefault(a => a.FileId == fileId);
            // Its links open until the end of the mail's expiry day, for the files it sent.
            if (fileAttachment == null || mail.ExpiredTime.Date < DateTime.Today)
            {
                return MelvoZa.Common.ErrorCode.Error_PermDenied;
            }
            return WebsiteUtility.Instance.OrgnizationManagement.Impersonate(mail.UserId, ip, MelvoZa.Common.ImpersonateHelper.GetAccessToken(), out token);
        }

        public static int UndoImpersonate(string token)
        {
            return WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(token);
        }
    }
}
