using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    /// <summary>
    /// The grades of files and whether a file is kept offline.
    /// </summary>
    public partial class EDoc2FileManagement
    {
        private const int FileEntry = 2;

        /// <summary>
        /// Keeps the file offline (1) or not (2).
        /// </summary>
        public int UpdateFileOfflinePermission(string token, int fileId, int offlineState)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out _);
            DmsFileDataEntity file = _instance.DataProviderManager.DmsFileDataProvider.SelectFirstOrDefault(f => f.FileId == fileId && !f.IsDeleted);
            if (result == (int)EDocErrorCode.Success && file == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                file.FileOfflineState = offlineState;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            return result;
        }

        public int GetGrade(string token, int fileId, ref int gradeSum, ref int gradeCount)
        {
            return EntryGrades.Get(_instance, token, FileEntry, fileId, ref gradeSum, ref gradeCount);
        }

        public int SetGrade(string token, int grade, int fileId, ref int gradeSum, ref int gradeCount)
        {
            return EntryGrades.Set(_instance, token, FileEntry, fileId, grade, ref gradeSum, ref gradeCount);
        }

        public int CanSetGrade(string token, int fileId, ref bool canSetGrade)
        {
            return EntryGrades.CanSet(_instance, token, FileEntry, fileId, ref canSetGrade);
        }
    }
}
