using System;

namespace MelvoZa.Website.Download.Downloader
{
    /// <summary>
    /// Download check of the attachments of mails and messages.
    /// </summary>
    public class AttachmentDownloaderCheck : DownloaderCheckBase
    {
        internal override int InitToken()
        {
            throw new NotImplementedException();
        }
    }
}
