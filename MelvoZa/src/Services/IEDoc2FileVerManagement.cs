namespace MelvoZa.Services
{
    /// <summary>
    /// The numbers and state of file versions.
    /// </summary>
    public partial interface IEDoc2FileVerManagement
    {
        int GetFileVerSecStatie(int fileId, int fileVerId);

        int CustomVersionNumber(string token, int fileId, int verNum, int subVerNum);

        int Complete(string token, bool isNewFile, long fileSize, int fileVerId, int regionId);

        int ReName(string fileVerName, int fileVerId);
    }
}
