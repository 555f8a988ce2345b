using System;

namespace MelvoZa.Mail
{
    /// <summary>
    /// What a mail that sends files carries: a file (its version) or a stream of it.
    /// </summary>
    public enum SendFileAttachType
    {
        File = 0,
        StreamFile = 1
    }

    /// <summary>
    /// A file attached to a sent mail, as the mail's code lists them.
    /// </summary>
    public class SendFileAttachment
    {
        public SendFileAttachment()
        {
        }

        public SendFileAttachment(int fileVersionId, SendFileAttachType attachType)
        {
            FileVersionId = fileVersionId;
            AttachType = attachType;
        }

        public SendFileAttachType AttachType { get; set; }

        public int FileId { get; set; }

        public int FileVersionId { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public DateTime ModifyTime { get; set; }

        public int Permission { get; set; }

        public string Remark { get; set; }
    }
}
