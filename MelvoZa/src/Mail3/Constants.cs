namespace MelvoZa.Mail3
{
    public static class Constants
    {
        /// <summary>
        /// How a mail sends files: as attachments, as links that open with the mail's code, or as links to the
        /// portal.
        /// </summary>
        public enum SendWay
        {
            AttachLink = 1,
            MailLink = 2,
            PortalLink = 3
        }
    }
}
