using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Watermarks of folders.
    /// </summary>
    public interface IWatermarkManagement
    {
        int GetWatermarkByFolderId(string token, int folderId, out List<EDoc2FolderWatermark> watermarks);

        bool IsExistWatermarkByFolderId(int folderId);
    }
}
