namespace MelvoZa.Message
{
    /// <summary>
    /// A file sent out encrypted, for those who listen for the instance's messages: its content is the serialised
    /// PublishMessageContent.
    /// </summary>
    public class PublishOperationMessage
    {
        public PublishOperationMessage(string token, int fileId, int operatorId, string content)
        {
            Token = token;
            FileId = fileId;
            OperatorId = operatorId;
            Content = content;
        }

        public string Token { get; private set; }

        public int FileId { get; private set; }

        public int OperatorId { get; private set; }

        public string Content { get; private set; }
    }

    /// <summary>
    /// The message types of EDoc2InstanceMessageData beside EDoc2InstanceMessageType's.
    /// </summary>
    public static class InstanceMessageEventTypes
    {
        public const int EDoc2InstanceMessageData_PublishOperation = 2;
    }
}
