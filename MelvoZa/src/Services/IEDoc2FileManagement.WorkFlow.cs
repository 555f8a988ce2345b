using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The version steps that a process's hand-over of a file takes.
    /// </summary>
    public partial interface IEDoc2FileManagement
    {
        int CheckInAndPublishVersion(string token, string remark, int fileId);

        int CreateFileSubVersion(int regionId, string token, long fileSize, int fileId);

        int OverlayPrevVersion(string token, int fileId);

        int SetCurrentFileVersion(string token, int fileVerId, int fileId);

        int SubmitUpdate(string operatorId, IEDoc2File file);
    }
}
