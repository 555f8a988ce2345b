using MelvoZa.Common;
using MelvoZa.Mail;
using HttpContext = Code_Expand.HttpContext;

namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// Download check of the attachments of mails and messages.
    /// </summary>
    public class AttachmentDownloaderCheck : DownloaderCheckBase
    {
        private string MailCode => HttpContext.Current.Request.Query["mailCode"];

        /// <summary>
        /// The attachments of the user's messages and of the attachment folder are downloaded as the signed-in user;
        /// a file sent by mail (mailCode, file_id) as its sender, when the mail allows downloads.
        /// </summary>
        internal override int InitToken()
        {
            if (string.IsNullOrEmpty(MailCode))
            {
                Token = WebsiteUtility.CurrentUserToken;
                return 0;
            }
            int result = ImpersonationHelper.ImpersonateMail(MailCode, PageHelper.GetQueryStringValue("file_id", 0), UserHostAddress, out Token, out SendFileAttachment attachment);
            this.Impersonating = !string.IsNullOrEmpty(Token);
            return this.Impersonating && attachment.Permission != (int)SendFileLinkSecurityLevel.Download ? Refuse() : result;
        }

        /// <summary>
        /// A mail code opens the one file of its link only.
        /// </summary>
        internal override int ParamsCheck()
        {
            int result = base.ParamsCheck();
            if (result == 0 && !string.IsNullOrEmpty(MailCode) && (FileIds.Count != 1 || FileIds[0] != PageHelper.GetQueryStringValue("file_id", 0) || FolderIds.Count > 0 || FileVerId > 0))
            {
                return Refuse();
            }
            return result;
        }

        private int Refuse()
        {
            if (this.Impersonating)
            {
                ImpersonationHelper.UndoImpersonate(Token);
                this.Impersonating = false;
            }
            Token = null;
            return ErrorCode.Error_PermDenied;
        }
    }
}
