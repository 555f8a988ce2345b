namespace MelvoZa.Services
{
    public partial interface IEDoc2FolderManagement
    {
        int GetGrade(string token, int folderId, ref int gradeSum, ref int gradeCount);

        int SetGrade(string token, int folderId, int grade, ref int gradeSum, ref int gradeCount);

        int CanSetGrade(string token, int folderId, ref bool canSetGrade);
    }
}
