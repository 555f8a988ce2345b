using System;
using System.Collections.Generic;
using MelvoZa.Message;

namespace MelvoZa.Services
{
    public class MessageManagement : EDoc2ServiceBase, IMessageManagement, IBaseManagement
    {
        public bool CheckMsgAttachIsCanPreviewAndDownload(string token, int msgId, int userId, int attachId, int msgType)
        {
            throw new NotImplementedException();
        }

        public int SendMessage(string token, string title, int inceptManType, string inceptMan, bool isUrgent, string content, Dictionary<int, int> attachFiles)
        {
            throw new NotImplementedException();
        }

        public int GetUserMessageListSended(string token, int pageSize, int pageNum, string senderIds, string title, DateTime startTime, DateTime endTime, ref int pageCount, ref List<IEDoc2SendMessage> messages)
        {
            throw new NotImplementedException();
        }

        public int GetUserInceptMessageList(string token, int pageSize, int pageNum, string senderIds, string title, DateTime startTime, DateTime endTime, ref int pageCount, ref List<IEDoc2InceptMessage> messages)
        {
            throw new NotImplementedException();
        }

        public int SetMessageForReaded(string token, int inceptMsgId)
        {
            throw new NotImplementedException();
        }

        public int DeleteInceptedMessageByInceptMsgId(string token, string inceptMsgIds)
        {
            throw new NotImplementedException();
        }

        public int DeleteSendedMessageBySendMsgId(string token, string sendMsgIds)
        {
            throw new NotImplementedException();
        }
    }
}
