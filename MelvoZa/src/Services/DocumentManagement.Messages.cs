using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Message;

namespace MelvoZa.Services
{
    /// <summary>
    /// The message centre: the messages to each user (table DmsMessage).
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// Adds a message for user userId, unread, at this time; answers its id.
        /// </summary>
        public int AddMessageToMessageList(string token, int userId, int optOperatorId, int optType, int msgType, int optSourceId, string optSourceName, int optDestId, string optDestName, int optParentId, string optParentName, int notifyType, string content)
        {
            return (int)_instance.DataProviderManager.DmsMessageDataProvider.Insert(new DmsMessageDataEntity
            {
                MsgUserId = userId, MsgOptOperatorId = optOperatorId, MsgOptType = optType, MsgType = msgType,
                MsgOptSourceId = optSourceId, MsgOptSourceName = optSourceName, MsgOptDestId = optDestId, MsgOptDestName = optDestName,
                MsgOptParentId = optParentId, MsgOptParentName = optParentName, MsgNotifyType = notifyType, MsgContent = content,
                MsgTime = DateTime.Now
            });
        }

        /// <summary>
        /// A page (pageNum from 1) of the user's messages, newest first, in read state readState (0 unread, 1 read, else
        /// both), of type msgType and operation optType (empty: any), whose content holds context, between the dates
        /// given (empty: open); unReadCount counts all the user's unread messages.
        /// </summary>
        public int GetMessagesByUserId(int pageNum, int pageSize, int userId, int readState, string orderBy, string msgType, string context, string startDate, string endDate, string optType, out List<IEDoc2Message> messages, out int totalCount, out int unReadCount)
        {
            IEnumerable<DmsMessageDataEntity> found = _instance.DataProviderManager.DmsMessageDataProvider.Query(m => m.MsgUserId == userId && !m.MsgDeleted);
            if (readState == 0 || readState == 1)
            {
                found = found.Where(m => m.MsgRead == (readState == 1));
            }
            if (int.TryParse(msgType, out int type))
            {
                found = found.Where(m => m.MsgType == type);
            }
            if (int.TryParse(optType, out int operation))
            {
                found = found.Where(m => m.MsgOptType == operation);
            }
            if (!string.IsNullOrEmpty(context))
            {
                found = found.Where(m => (m.MsgContent ?? string.Empty).Contains(context) || (m.MsgOptSourceName ?? string.Empty).Contains(context));
            }
            if (DateTime.TryParse(startDate, out DateTime start))
            {
                found = found.Where(m => m.MsgTime >= start);
            }
            if (DateTime.TryParse(endDate, out DateTime end))
            {
                found = found.Where(m => m.MsgTime < end.Date.AddDays(1));
            }
            List<DmsMessageDataEntity> list = found.OrderByDescending(m => m.MsgTime).ThenByDescending(m => m.MsgId).ToList();
            totalCount = list.Count;
            messages = list.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(m => (IEDoc2Message)new EDoc2Message(_instance, m)).ToList();
            GetMessageCount(null, userId, out unReadCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Marks the signed-in user's message read or unread; InvalidArgument when the user has no such message.
        /// </summary>
        public int UpdateMessageReadStatus(string token, int msgId, bool isRead)
        {
            DmsMessageDataEntity message = OwnMessage(token, msgId);
            if (message == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            message.MsgRead = isRead;
            _instance.DataProviderManager.DmsMessageDataProvider.Update(message);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the signed-in user's message (it is removed when the user's messages are next cleaned).
        /// </summary>
        public int DeleteMessage(string token, int msgId)
        {
            DmsMessageDataEntity message = OwnMessage(token, msgId);
            if (message == null)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            message.MsgDeleted = true;
            _instance.DataProviderManager.DmsMessageDataProvider.Update(message);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The number of the user's unread messages.
        /// </summary>
        public int GetMessageCount(string token, int userId, out int unreadCount)
        {
            unreadCount = 0;
            _instance.DataProviderManager.DmsMessageDataProvider.GetUnRedCountByUserId(userId, ref unreadCount);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Tells the file's creator that it went out as a secured package, until expiredAt when isExpiredAt.
        /// </summary>
        public int SendSecpublishMessage(int fileId, bool isExpiredAt, string expiredAt)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            AddMessageToMessageList(null, file.FileCreateOperator, file.FileCreateOperator, 0, (int)EDoc2MessageType.Custom, file.FileId, file.FileName, 0, null,
                file.ParentFolderId, GetFolderEntity(file.ParentFolderId)?.FolderName, 0, isExpiredAt ? expiredAt : string.Empty);
            return (int)EDocErrorCode.Success;
        }

        private DmsMessageDataEntity OwnMessage(string token, int msgId)
        {
            int userId = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
            return _instance.DataProviderManager.DmsMessageDataProvider.SelectFirstOrDefault(m => m.MsgId == msgId && m.MsgUserId == userId && !m.MsgDeleted);
        }
    }
}
