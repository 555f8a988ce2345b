using System;

namespace MelvoZa.MessageContent
{
    /// <summary>
    /// What is recorded of a file sent out: the file, who sent it, how and until when.
    /// </summary>
    public class PublishMessageContent
    {
        public long Size { get; set; }

        public int ObjectId { get; set; }

        public string ObjectName { get; set; }

        public int CreateOperatorId { get; set; }

        public string CreateOperatorName { get; set; }

        public DateTime ObjectCreateTime { get; set; }

        public DateTime OperateTime { get; set; }

        public Private.FileOperateType OperateType { get; set; }

        public Private.FileOperateObjectType ObjectType { get; set; }

        public Private.PublishAuthType PublishAuthType { get; set; }

        public int OperatorId { get; set; }

        public string OperatorName { get; set; }

        public bool Download { get; set; }

        public string ClientType { get; set; }

        public DateTime? ExpiredTime { get; set; }
    }
}

namespace MelvoZa.Private
{
    /// <summary>
    /// How a file was sent out (OperateType_Encrypt2: encrypted, as a package).
    /// </summary>
    public enum FileOperateType
    {
        OperateType_Encrypt2
    }

    public enum FileOperateObjectType
    {
        File
    }

    /// <summary>
    /// How those a file was sent to open it (AuthType_SecondarySend: the package's own password and limits).
    /// </summary>
    public enum PublishAuthType
    {
        AuthType_SecondarySend
    }
}
