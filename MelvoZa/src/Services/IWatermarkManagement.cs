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

        int GetWatermarkById(string token, int watermarkId, out EDoc2FolderWatermark watermark);

        int SetWatermark(string token, EDoc2FolderWatermark watermark);

        int ChangeWatermark(string token, EDoc2FolderWatermark watermark);

        int DeleteWatermark(string token, int watermarkId);
    }
}
