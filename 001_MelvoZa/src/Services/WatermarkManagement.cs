using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public class WatermarkManagement : EDoc2ServiceBase, IWatermarkManagement, IBaseManagement
    {
        public int GetWatermarkByFolderId(string token, int folderId, out List<EDoc2FolderWatermark> watermarks)
        {
            throw new NotImplementedException();
        }

        public bool IsExistWatermarkByFolderId(int folderId)
        {
            throw new NotImplementedException();
        }
    }
}
