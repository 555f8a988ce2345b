namespace MelvoZa.Message
{
    /// <summary>
    /// An operation on a file in online editing, for the operation log.
    /// </summary>
    public class OnlineEditManagerOperationMessage
    {
        public OnlineEditManagerOperationMessage(string token, int fileId, int operateType, int operatorId)
        {
            Token = token;
            FileId = fileId;
            OperateType = operateType;
            OperatorId = operatorId;
        }

        public string Token { get; private set; }

        public int FileId { get; private set; }

        public int OperateType { get; private set; }

        public int OperatorId { get; private set; }
    }
}
