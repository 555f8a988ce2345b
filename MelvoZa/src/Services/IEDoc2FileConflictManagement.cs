using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.FileConflict;

namespace MelvoZa.Services
{
    /// <summary>
    /// File conflicts: recorded, listed, and resolved by saving the conflict file over the original, keeping it
    /// as a copy, or discarding it.
    /// </summary>
    public interface IEDoc2FileConflictManagement
    {
        int CreateFileConflict(IEDoc2FileConflict fileConflict, out int newConflictId);

        List<Dictionary<string, object>> GetConflictPageListByUserId(int userId, int pageIndex, int pageSize, out int totalCount);

        List<Dictionary<string, object>> GetConflictListByUserId(int userId);

        int GetConflictCountByUserIdFileId(int userId, int originalFileId, out int dataCount);

        List<Dictionary<string, object>> GetConflictListByUserIdFileId(int userId, int originalFileId);

        int UpgradeFileByConflictFile(string token, int conflictId, out IEDoc2File originalFile);

        int GenerateCopyByConflictFile(string token, int conflictId, int targetFolderId);

        int DeleteConflictFileToRecycleBin(string token, int conflictId);
    }
}
