using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Decryption of files that an encryption engine stored encrypted.
    /// </summary>
    public interface IFileDecryptManagement
    {
        bool IsEnableDecryption();

        int UpdateDecryptStatus(int fileVerId, string decryptIP, int status, string storagePath, string decError);

        int GetDecryptStatus(int fileVerId);

        FileDecryptInfo GetDecryptFile(int fileVerId);

        bool VerifyFileEncrypted(int fileVerId, int fileId, string fileName);

        bool VerifyFileEncrypted(int fileVerId, int fileId, string fileName, int regionId, Region.RegionTypes type);

        int Insert(int FileVerId, int RegionId, string FileName);

        int StartDecryption(int fileVerId, int fileId, string fileName, string redisKey, int regionId, Region.RegionTypes type);

        int DeleteDecryptFile(int FileVerId);
    }
}
