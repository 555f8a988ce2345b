namespace MelvoZa.Services
{
    public partial interface IEDoc2FileVerManagement
    {
        int EncryptUpdateEntity(int fileVerId, bool fileCipherText, long fileSize, string fileEntityId);

        int EncryptedComplete(string token, int fileVerId, int status, int sourceRegionId, string address);
    }
}
