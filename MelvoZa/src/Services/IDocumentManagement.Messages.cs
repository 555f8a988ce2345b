using System.Collections.Generic;
using MelvoZa.Message;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int AddMessageToMessageList(string token, int userId, int optOperatorId, int optType, int msgType, int optSourceId, string optSourceName, int optDestId, string optDestName, int optParentId, string optParentName, int notifyType, string content);

        int GetMessagesByUserId(int pageNum, int pageSize, int userId, int readState, string orderBy, string msgType, string context, string startDate, string endDate, string optType, out List<IEDoc2Message> messages, out int totalCount, out int unReadCount);

        int UpdateMessageReadStatus(string token, int msgId, bool isRead);

        int DeleteMessage(string token, int msgId);

        int GetMessageCount(string token, int userId, out int unreadCount);
    }
}
