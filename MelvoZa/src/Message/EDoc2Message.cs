using System;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Message
{
    /// <summary>
    /// A stored message with what its lists show beside it: the operator's name, the remark its JSON content
    /// carries ("MessageRemark") and, for a file, the file's creation, creator and size.
    /// </summary>
    public class EDoc2Message : IEDoc2Message
    {
        private readonly DmsMessageDataEntity entity;

        public EDoc2Message(IEDoc2Instance instance, DmsMessageDataEntity entity)
        {
            this.entity = entity;
            OperatorName = instance.DataProviderManager.UserDataProvider.SelectByPrimaryKeys(entity.MsgOptOperatorId)?.Name ?? string.Empty;
            if (!string.IsNullOrEmpty(Content) && Content.StartsWith("{"))
            {
                MessageRemark = JObject.Parse(Content)["MessageRemark"]?.ToString() ?? string.Empty;
            }
            IEDoc2File file = null;
            if (entity.MsgType != (int)EDoc2MessageType.Custom)
            {
                instance.DocumentManagement.GetFileById(entity.MsgOptSourceId, out file);
            }
            if (file != null)
            {
                SourceCreateTime = file.FileCreateTime;
                SourceCreateOperatorName = file.FileCreateOperatorName;
                Size = file.FileLastSize;
            }
        }

        public int MessageId => entity.MsgId;

        public string OperatorName { get; }

        public int OptOperatorId => entity.MsgOptOperatorId;

        public bool IsRead => entity.MsgRead;

        public DateTime OptTime => entity.MsgTime;

        public int MsgType => entity.MsgType;

        public int NotifyType => entity.MsgNotifyType;

        public int OptType => entity.MsgOptType;

        public int OptDestId => entity.MsgOptDestId;

        public string OptDestName => entity.MsgOptDestName;

        public int OptSourceId => entity.MsgOptSourceId;

        public string OptSourceName => entity.MsgOptSourceName;

        public int OptParentId => entity.MsgOptParentId;

        public string OptParentName => entity.MsgOptParentName;

        public string Content => entity.MsgContent;

        public string MessageRemark { get; } = string.Empty;

        public DateTime? SourceCreateTime { get; }

        public string SourceCreateOperatorName { get; }

        public long Size { get; }
    }
}
