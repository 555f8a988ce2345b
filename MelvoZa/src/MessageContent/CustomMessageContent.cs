namespace MelvoZa.MessageContent
{
    /// <summary>
    /// The content of a message that a caller writes itself (message type Custom), kept as JSON.
    /// </summary>
    public class CustomMessageContent
    {
        public string title { get; set; }

        public string content { get; set; }

        public string url { get; set; }
    }
}
