using System;
using System.Collections.Generic;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Message
{
    /// <summary>
    /// A sent message with its attached files.
    /// </summary>
    public class EDoc2SendMessage : IEDoc2SendMessage
    {
        private readonly DmsSendMessageDataEntity entity;

        public EDoc2SendMessage(DmsSendMessageDataEntity entity, List<EDoc2MessageAttach> attachs)
        {
            this.entity = entity;
            SendMsgAttachList = attachs.ConvertAll(a => (IEDoc2SendMessageAttach)a);
        }

        public int MsgSendId => entity.MsgSendId;

        public int MsgInceptManType => entity.MsgInceptManType;

        public string MsgInceptMan => entity.MsgInceptMan;

        public bool MsgIsSend => entity.MsgIsSend;

        public string MsgContent => entity.MsgContent;

        public bool MsgIsUrgent => entity.MsgIsUrgent;

        public int MsgSendManId => entity.MsgSendManId;

        public DateTime MsgSendTime => entity.MsgSendTime;

        public string MsgTitle => entity.MsgTitle;

        public List<IEDoc2SendMessageAttach> SendMsgAttachList { get; }
    }

    /// <summary>
    /// A receiver's copy of a message with the attached files.
    /// </summary>
    public class EDoc2InceptMessage : IEDoc2InceptMessage
    {
        private readonly DmsInceptMessageDataEntity entity;

        public EDoc2InceptMessage(DmsInceptMessageDataEntity entity, List<EDoc2MessageAttach> attachs)
        {
            this.entity = entity;
            InceptMsgAttachList = attachs.ConvertAll(a => (IEDoc2InceptMessageAttach)a);
        }

        public int MsgInceptId => entity.MsgInceptId;

        public int MsgInceptManType => entity.MsgInceptManType;

        public string MsgInceptMan => entity.MsgInceptMan;

        public string MsgOldInceptMan => entity.MsgOldInceptMan;

        public bool MsgIsRead => entity.MsgIsRead;

        public bool MsgIsUrgent => entity.MsgIsUrgent;

        public int MsgSendManId => entity.MsgSendManId;

        public DateTime MsgSendTime => entity.MsgSendTime;

        public string MsgTitle => entity.MsgTitle;

        public string MsgContent => entity.MsgContent;

        public List<IEDoc2InceptMessageAttach> InceptMsgAttachList { get; }
    }

    /// <summary>
    /// A file attached to a message.
    /// </summary>
    public class EDoc2MessageAttach : IEDoc2SendMessageAttach, IEDoc2InceptMessageAttach
    {
        public int MsgAttachFileId { get; set; }

        public int MsgAttachFileType { get; set; }

        public IEDoc2File AttachFile { get; set; }
    }
}
