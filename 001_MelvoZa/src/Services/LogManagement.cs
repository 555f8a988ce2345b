using System;

namespace MelvoZa.Services
{
    public class LogManagement : EDoc2ServiceBase, ILogManagement, IBaseManagement
    {
        public int GetPublishFileDownloadCount(int fileId, string publishCode)
        {
            throw new NotImplementedException();
        }

        public int GetFilePublishPreviewCount(int fileId, string publishCode)
        {
            throw new NotImplementedException();
        }
    }
}
