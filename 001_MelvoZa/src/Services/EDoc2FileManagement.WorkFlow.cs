using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        public int CheckInAndPublishVersion(string token, string remark, int fileId)
        {
            throw new System.NotImplementedException();
        }

        public int CreateFileSubVersion(int regionId, string token, long fileSize, int fileId)
        {
            throw new System.NotImplementedException();
        }

        public int OverlayPrevVersion(string token, int fileId)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Makes the version the file's current one.
        /// </summary>
        public int SetCurrentFileVersion(string token, int fileVerId, int fileId)
        {
            return RollBackCurrentFileVersion(token, fileVerId, fileId);
        }

        public int SubmitUpdate(string operatorId, IEDoc2File file)
        {
            throw new System.NotImplementedException();
        }
    }
}
