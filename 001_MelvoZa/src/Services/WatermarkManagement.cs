using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public class WatermarkManagement : EDoc2ServiceBase, IWatermarkManagement, IBaseManagement
    {
        /// <summary>
        /// The watermarks set on the folder. Nothing in this build sets a folder watermark yet (its settings
        /// come with the watermark handlers), so the list is empty.
        /// </summary>
        public int GetWatermarkByFolderId(string token, int folderId, out List<EDoc2FolderWatermark> watermarks)
        {
            watermarks = new List<EDoc2FolderWatermark>();
            return 0;
        }

        public bool IsExistWatermarkByFolderId(int folderId)
        {
            return GetWatermarkByFolderId(null, folderId, out List<EDoc2FolderWatermark> watermarks) == 0 && watermarks.Count > 0;
        }
    }
}
