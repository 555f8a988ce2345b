using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Message;

namespace MelvoZa.Services
{
    /// <summary>
    /// Messages that users send each other (tables DmsSendMessage, DmsInceptMessage, DmsMessageAttach).
    /// </summary>
    public class MessageManagement : EDoc2ServiceBase, IMessageManagement, IBaseManagement
    {
        /// <summary>
        /// Whether the file is attached to the sent message and the user sent or received it.
        /// </summary>
        public bool CheckMsgAttachIsCanPreviewAndDownload(string token, int msgId, int userId, int attachId, int msgType)
        {
            var data = _instance.DataProviderManager;
            return data.DmsMessageAttachDataProvider.QueryCount(a => a.MsgSendId == msgId && a.MsgAttachFileId == attachId) > 0
                && (data.DmsSendMessageDataProvider.QueryCount(m => m.MsgSendId == msgId && m.MsgSendManId == userId) > 0
                    || data.DmsInceptMessageDataProvider.QueryCount(m => m.MsgSendId == msgId && m.MsgInceptUserId == userId) > 0);
        }

        /// <summary>
        /// Sends the message from the signed-in user to the receivers ("id" or "id|type", ";"-separated; type
        /// EDoc2InceptManType, inceptManType when absent): a user, the users of a position (Duty) or of a department,
        /// or everyone (Organization). attachFiles maps file ids to their attachment types. InvalidArgument without a
        /// title or without a receiver.
        /// </summary>
        public int SendMessage(string token, string title, int inceptManType, string inceptMan, bool isUrgent, string content, Dictionary<int, int> attachFiles)
        {
            int senderId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            List<int> receivers = Receivers(inceptMan, inceptManType);
            if (string.IsNullOrEmpty(title) || receivers.Count == 0)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            var sent = new DmsSendMessageDataEntity
            {
                MsgTitle = title, MsgContent = content, MsgInceptManType = inceptManType, MsgInceptMan = inceptMan, MsgIsUrgent = isUrgent,
                MsgIsSend = true, MsgSendManId = senderId, MsgSendTime = DateTime.Now
            };
            sent.MsgSendId = (int)_instance.DataProviderManager.DmsSendMessageDataProvider.Insert(sent);
            foreach (var attach in attachFiles ?? new Dictionary<int, int>())
            {
                _instance.DataProviderManager.DmsMessageAttachDataProvider.Insert(new DmsMessageAttachDataEntity { MsgSendId = sent.MsgSendId, MsgAttachFileId = attach.Key, MsgAttachFileType = attach.Value });
            }
            foreach (int receiver in receivers)
            {
                _instance.DataProviderManager.DmsInceptMessageDataProvider.Insert(new DmsInceptMessageDataEntity
                {
                    MsgSendId = sent.MsgSendId, MsgInceptUserId = receiver, MsgInceptManType = (int)EDoc2InceptManType.Man, MsgInceptMan = receiver + "|" + (int)EDoc2InceptManType.Man,
                    MsgOldInceptMan = inceptMan, MsgIsUrgent = isUrgent, MsgSendManId = senderId, MsgSendTime = sent.MsgSendTime, MsgTitle = title, MsgContent = content
                });
            }
            return (int)EDocErrorCode.Success;
        }

        private List<int> Receivers(string inceptMan, int inceptManType)
        {
            var data = _instance.DataProviderManager;
            var receivers = new List<int>();
            foreach (string man in (inceptMan ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = man.Split('|');
                int type = parts.Length > 1 && int.TryParse(parts[1], out int given) ? given : inceptManType;
                if (!int.TryParse(parts[0], out int id))
                {
                    continue;
                }
                switch ((EDoc2InceptManType)type)
                {
                    case EDoc2InceptManType.Man:
                        receivers.AddRange(data.UserDataProvider.Query(u => u.IdentityId == id).Select(u => u.IdentityId));
                        break;
                    case EDoc2InceptManType.Duty:
                        string positionId = data.PositionDataProvider.SelectFirstOrDefault(p => p.IdentityId == id)?.ID;
                        List<string> userIds = data.UserPositionDataProvider.Query(p => p.PositionId == positionId).Select(p => p.UserId).ToList();
                        receivers.AddRange(data.UserDataProvider.Query(u => userIds.Contains(u.ID)).Select(u => u.IdentityId));
                        break;
                    case EDoc2InceptManType.Department:
                        string departmentId = data.DepartmentDataProvider.SelectFirstOrDefault(d => d.IdentityId == id)?.ID;
                        receivers.AddRange(data.UserDataProvider.Query(u => u.MainDepartmentId == departmentId).Select(u => u.IdentityId));
                        break;
                    case EDoc2InceptManType.Organization:
                        receivers.AddRange(data.UserDataProvider.Select().Select(u => u.IdentityId));
                        break;
                }
            }
            return receivers.Distinct().ToList();
        }

        /// <summary>
        /// A page (pageNum from 1) of the messages the signed-in user sent, newest first, to the senders of the
        /// comma-separated ids when given, whose titles hold title, sent between the dates (the largest date: open);
        /// pageCount is the number of pages.
        /// </summary>
        public int GetUserMessageListSended(string token, int pageSize, int pageNum, string senderIds, string title, DateTime startTime, DateTime endTime, ref int pageCount, ref List<IEDoc2SendMessage> messages)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            var found = _instance.DataProviderManager.DmsSendMessageDataProvider.Query(m => m.MsgSendManId == userId)
                .Where(m => Matches(m.MsgTitle, m.MsgSendManId, m.MsgSendTime, senderIds, title, startTime, endTime)).OrderByDescending(m => m.MsgSendTime).ThenByDescending(m => m.MsgSendId).ToList();
            pageCount = PageCount(found.Count, pageSize);
            messages = Page(found, pageNum, pageSize).Select(m => (IEDoc2SendMessage)new EDoc2SendMessage(m, Attachs(m.MsgSendId))).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page of the messages the signed-in user received, as GetUserMessageListSended.
        /// </summary>
        public int GetUserInceptMessageList(string token, int pageSize, int pageNum, string senderIds, string title, DateTime startTime, DateTime endTime, ref int pageCount, ref List<IEDoc2InceptMessage> messages)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            var found = _instance.DataProviderManager.DmsInceptMessageDataProvider.Query(m => m.MsgInceptUserId == userId)
                .Where(m => Matches(m.MsgTitle, m.MsgSendManId, m.MsgSendTime, senderIds, title, startTime, endTime)).OrderByDescending(m => m.MsgSendTime).ThenByDescending(m => m.MsgInceptId).ToList();
            pageCount = PageCount(found.Count, pageSize);
            messages = Page(found, pageNum, pageSize).Select(m => (IEDoc2InceptMessage)new EDoc2InceptMessage(m, Attachs(m.MsgSendId))).ToList();
            return (int)EDocErrorCode.Success;
        }

        private static bool Matches(string msgTitle, int senderId, DateTime sendTime, string senderIds, string title, DateTime startTime, DateTime endTime)
        {
            bool anySender = string.IsNullOrEmpty(senderIds) || senderIds.Split(',').Contains(senderId.ToString());
            bool open = startTime == DateTime.MaxValue.Date;
            return anySender && (string.IsNullOrEmpty(title) || (msgTitle ?? string.Empty).Contains(title))
                && (open || sendTime >= startTime) && (endTime == DateTime.MaxValue.Date || sendTime < endTime.Date.AddDays(1));
        }

        private static int PageCount(int count, int pageSize)
        {
            return pageSize <= 0 ? 0 : (count + pageSize - 1) / pageSize;
        }

        private static IEnumerable<T> Page<T>(List<T> items, int pageNum, int pageSize)
        {
            return items.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize);
        }

        private List<EDoc2MessageAttach> Attachs(int sendId)
        {
            return _instance.DataProviderManager.DmsMessageAttachDataProvider.Query(a => a.MsgSendId == sendId).Select(a =>
            {
                _instance.DocumentManagement.GetFileById(a.MsgAttachFileId, out IEDoc2File file);
                return new EDoc2MessageAttach { MsgAttachFileId = a.MsgAttachFileId, MsgAttachFileType = a.MsgAttachFileType, AttachFile = file };
            }).ToList();
        }

        /// <summary>
        /// Marks the signed-in user's received message read; InvalidArgument when the user has no such message.
        /// </summary>
        public int SetMessageForReaded(string token, int inceptMsgId)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            var provider = _instance.DataProviderManager.DmsInceptMessageDataProvider;
            DmsInceptMessageDataEntity message = provider.SelectFirstOrDefault(m => m.MsgInceptId == inceptMsgId && m.MsgInceptUserId == userId);
            if (message == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            message.MsgIsRead = true;
            provider.Update(message);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the signed-in user's received messages of the comma-separated ids (others' are left).
        /// </summary>
        public int DeleteInceptedMessageByInceptMsgId(string token, string inceptMsgIds)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            List<int> ids = Ids(inceptMsgIds);
            var provider = _instance.DataProviderManager.DmsInceptMessageDataProvider;
            foreach (var message in provider.Query(m => ids.Contains(m.MsgInceptId) && m.MsgInceptUserId == userId))
            {
                provider.Delete(message);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the signed-in user's sent messages of the comma-separated ids; the receivers keep their copies.
        /// </summary>
        public int DeleteSendedMessageBySendMsgId(string token, string sendMsgIds)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            List<int> ids = Ids(sendMsgIds);
            var provider = _instance.DataProviderManager.DmsSendMessageDataProvider;
            foreach (var message in provider.Query(m => ids.Contains(m.MsgSendId) && m.MsgSendManId == userId))
            {
                provider.Delete(message);
            }
            return (int)EDocErrorCode.Success;
        }

        private static List<int> Ids(string ids)
        {
            return (ids ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => int.TryParse(id, out int value) ? value : 0).ToList();
        }
    }
}
