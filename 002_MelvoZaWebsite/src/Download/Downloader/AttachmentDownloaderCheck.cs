namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// Download check of the attachments of mails and messages.
    /// </summary>
    public class AttachmentDownloaderCheck : DownloaderCheckBase
    {
        /// <summary>
        /// The attachments of the user's messages and of the attachment folder are downloaded as the signed-in user.
        /// </summary>
        internal override int InitToken()
        {
            Token = WebsiteUtility.CurrentUserToken;
            return 0;
        }
    }
}
