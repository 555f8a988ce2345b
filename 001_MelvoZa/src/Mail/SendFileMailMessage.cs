namespace MelvoZa.Mail
{
    /// <summary>
    /// A mail that sends files, kept under its code.
    /// </summary>
    public class SendFileMailMessage
    {
        /// <summary>
        /// The MD5 of the password that opens its links (empty when none).
        /// </summary>
        public string MailPassword { get; set; }
    }
}
