namespace MelvoZa.Message
{
    /// <summary>
    /// What a security scan engine did to a file (OperateType, an EDoc2InstanceMessageType), who and which engine.
    /// </summary>
    public class SecurityScanOperationMessage
    {
        public SecurityScanOperationMessage(int fileId, int operateType, int operatorId, int engine)
        {
            FileId = fileId;
            OperateType = operateType;
            OperatorId = operatorId;
            Engine = engine;
        }

        public int FileId { get; private set; }

        public int OperateType { get; private set; }

        public int OperatorId { get; private set; }

        public int Engine { get; private set; }
    }
}
