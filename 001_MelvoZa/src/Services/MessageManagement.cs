using System;

namespace MelvoZa.Services
{
    public class MessageManagement : EDoc2ServiceBase, IMessageManagement, IBaseManagement
    {
        public bool CheckMsgAttachIsCanPreviewAndDownload(string token, int msgId, int userId, int attachId, int msgType)
        {
            throw new NotImplementedException();
        }
    }
}
