using System;
using System.Collections.Generic;

namespace MelvoZa.Mail
{
    /// <summary>
    /// A mail that sends files, kept under its code.
    /// </summary>
    public class SendFileMailMessage
    {
        public int UserId { get; set; }

        /// <summary>
        /// The recipients' addresses, ';'-separated.
        /// </summary>
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public SendFileLinkSecurityLevel SecurityLevel { get; set; }

        /// <summary>
        /// Until when its links open.
        /// </summary>
        public DateTime ExpiredTime { get; set; }

        /// <summary>
        /// The MD5 of the password that opens its links (empty when none).
        /// </summary>
        public string MailPassword { get; set; }

        public List<SendFileAttachment> Attachments { get; set; } = new List<SendFileAttachment>();
    }

    /// <summary>
    /// What the links of a mail that sends files allow.
    /// </summary>
    public enum SendFileLinkSecurityLevel
    {
        View = 1,
        Download = 2
    }

    /// <summary>
    /// Whether a mail that sends files went out.
    /// </summary>
    public enum SendMailState
    {
        SendSuccess = 0,
        SendFail = 1
    }

    /// <summary>
    /// The permission bit a file needs to go out as a mail's attachment: the download bit.
    /// </summary>
    public enum OpType
    {
        DownloadAttachments = 32
    }
}
