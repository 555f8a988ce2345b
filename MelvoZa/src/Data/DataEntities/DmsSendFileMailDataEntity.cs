using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A mail that sent files (table DmsSendFileMail), under its code; its files are rows of DmsSendFileAttachment.
    /// </summary>
    public class DmsSendFileMailDataEntity
    {
        [Key]
        public int Id { get; set; }
        public string EmailCode { get; set; }
        public int UserId { get; set; }
        [StringLength(4000)]
        public string MailTo { get; set; }
        public string Subject { get; set; }
        [StringLength(8000)]
        public string Body { get; set; }
        public int SecurityLevel { get; set; }
        public DateTime ExpiredTime { get; set; }
        public string MailPassword { get; set; }
        public int SendState { get; set; }
        public string StateContent { get; set; }
        public DateTime SendTime { get; set; }
    }

    /// <summary>
    /// A file (version) a mail sent (table DmsSendFileAttachment).
    /// </summary>
    public class DmsSendFileAttachmentDataEntity
    {
        [Key]
        public int Id { get; set; }
        public int MailId { get; set; }
        public int FileId { get; set; }
        public int FileVersionId { get; set; }
        public int AttachType { get; set; }
    }
}
