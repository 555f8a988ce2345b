namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// Works out a user's permission on a folder or file from the permission entries along its path.
    /// </summary>
    public interface IDocPermCalculator
    {
        int CalculateFolderPerm(int folderId, string folderPath, int folderCreateOperator, int userId);

        int CalculateFilePerm(MelvoZa.Document.IEDoc2File file, int userId);
    }
}
