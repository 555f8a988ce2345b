namespace MelvoZa.Services
{
    /// <summary>
    /// Messages and their attachments.
    /// </summary>
    public interface IMessageManagement
    {
        bool CheckMsgAttachIsCanPreviewAndDownload(string token, int msgId, int userId, int attachId, int msgType);
    }
}
