using System.Net;
using System.Net.Mail;

namespace MelvoZa.Mail
{
    /// <summary>
    /// Sends a mail through the instance's SMTP server (port 25 when none is given).
    /// </summary>
    public class CommonMailSender
    {
        private readonly MailMessage message = new MailMessage();

        public CommonMailSender(int serverType, int port)
        {
            ServerType = serverType;
            Port = port > 0 ? port : 25;
        }

        /// <summary>
        /// The kind of mail server of the settings (SendMailServerType); every kind is spoken to over SMTP.
        /// </summary>
        public int ServerType { get; }

        public int Port { get; }

        public string Server { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool IsSSL { get; set; }

        public bool IsAuthentication { get; set; }

        public MailAddress From { get => message.From; set => message.From = value; }

        public string Subject { get => message.Subject; set => message.Subject = value; }

        public string Body { get => message.Body; set => message.Body = value; }

        public bool IsBodyHtml { get => message.IsBodyHtml; set => message.IsBodyHtml = value; }

        public MailAddressCollection To => message.To;

        public AttachmentCollection Attachments => message.Attachments;

        public void Send()
        {
            using (var client = new SmtpClient(Server, Port) { EnableSsl = IsSSL })
            {
                if (IsAuthentication)
                {
                    client.Credentials = new NetworkCredential(UserName, Password);
                }
                client.Send(message);
            }
        }
    }
}
