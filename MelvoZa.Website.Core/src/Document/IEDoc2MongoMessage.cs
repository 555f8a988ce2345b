namespace MelvoZa.Document
{
    /// <summary>
    /// A message of the message centre.
    /// </summary>
    public class IEDoc2MongoMessage
    {
        public int MsgType { get; set; }

        public int OptType { get; set; }

        public string Content { get; set; }
    }
}
