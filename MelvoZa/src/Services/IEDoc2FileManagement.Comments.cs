namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int UpdateFileOfflinePermission(string token, int fileId, int offlineState);

        int GetGrade(string token, int fileId, ref int gradeSum, ref int gradeCount);

        int SetGrade(string token, int grade, int fileId, ref int gradeSum, ref int gradeCount);

        int CanSetGrade(string token, int fileId, ref bool canSetGrade);
    }
}
