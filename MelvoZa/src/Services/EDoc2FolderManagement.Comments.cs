namespace MelvoZa.Services
{
    /// <summary>
    /// The grades of folders.
    /// </summary>
    public partial class EDoc2FolderManagement
    {
        private const int FolderEntry = 1;

        public int GetGrade(string token, int folderId, ref int gradeSum, ref int gradeCount)
        {
            return EntryGrades.Get(_instance, token, FolderEntry, folderId, ref gradeSum, ref gradeCount);
        }

        public int SetGrade(string token, int folderId, int grade, ref int gradeSum, ref int gradeCount)
        {
            return EntryGrades.Set(_instance, token, FolderEntry, folderId, grade, ref gradeSum, ref gradeCount);
        }

        public int CanSetGrade(string token, int folderId, ref bool canSetGrade)
        {
            return EntryGrades.CanSet(_instance, token, FolderEntry, folderId, ref canSetGrade);
        }
    }
}
