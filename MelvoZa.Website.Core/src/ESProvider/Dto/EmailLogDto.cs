namespace MelvoZa.ESProvider.Dto
{
    /// <summary>
    /// An entry of the e-mail sending log index: the mail's title and receiver, when and with which state it
    /// was sent, and its details as JSON.
    /// </summary>
    public class EmailLogDto
    {
        public string EmailTitle { get; set; }

        public string Receiver { get; set; }

        public string SendTime { get; set; }

        public int SendState { get; set; }

        public string JsonContent { get; set; }
    }
}
