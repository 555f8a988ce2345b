using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Message
{
    /// <summary>
    /// A message a user sent to others (MsgInceptMan: "id|type;..." of its receivers).
    /// </summary>
    public interface IEDoc2SendMessage
    {
        int MsgSendId { get; }

        int MsgInceptManType { get; }

        string MsgInceptMan { get; }

        bool MsgIsSend { get; }

        string MsgContent { get; }

        bool MsgIsUrgent { get; }

        int MsgSendManId { get; }

        DateTime MsgSendTime { get; }

        string MsgTitle { get; }

        List<IEDoc2SendMessageAttach> SendMsgAttachList { get; }
    }

    /// <summary>
    /// A user's copy of a message sent to it.
    /// </summary>
    public interface IEDoc2InceptMessage
    {
        int MsgInceptId { get; }

        int MsgInceptManType { get; }

        string MsgInceptMan { get; }

        string MsgOldInceptMan { get; }

        bool MsgIsRead { get; }

        bool MsgIsUrgent { get; }

        int MsgSendManId { get; }

        DateTime MsgSendTime { get; }

        string MsgTitle { get; }

        string MsgContent { get; }

        List<IEDoc2InceptMessageAttach> InceptMsgAttachList { get; }
    }

    /// <summary>
    /// A file attached to a sent message.
    /// </summary>
    public interface IEDoc2SendMessageAttach
    {
        int MsgAttachFileId { get; }

        int MsgAttachFileType { get; }

        IEDoc2File AttachFile { get; }
    }

    /// <summary>
    /// A file attached to a received message.
    /// </summary>
    public interface IEDoc2InceptMessageAttach
    {
        int MsgAttachFileId { get; }

        int MsgAttachFileType { get; }

        IEDoc2File AttachFile { get; }
    }
}
