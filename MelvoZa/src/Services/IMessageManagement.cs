using System;
using System.Collections.Generic;
using MelvoZa.Message;

namespace MelvoZa.Services
{
    /// <summary>
    /// Messages and their attachments.
    /// </summary>
    public interface IMessageManagement
    {
        bool CheckMsgAttachIsCanPreviewAndDownload(string token, int msgId, int userId, int attachId, int msgType);

        int SendMessage(string token, string title, int inceptManType, string inceptMan, bool isUrgent, string content, Dictionary<int, int> attachFiles);

        int GetUserMessageListSended(string token, int pageSize, int pageNum, string senderIds, string title, DateTime startTime, DateTime endTime, ref int pageCount, ref List<IEDoc2SendMessage> messages);

        int GetUserInceptMessageList(string token, int pageSize, int pageNum, string senderIds, string title, DateTime startTime, DateTime endTime, ref int pageCount, ref List<IEDoc2InceptMessage> messages);

        int SetMessageForReaded(string token, int inceptMsgId);

        int DeleteInceptedMessageByInceptMsgId(string token, string inceptMsgIds);

        int DeleteSendedMessageBySendMsgId(string token, string sendMsgIds);
    }
}
