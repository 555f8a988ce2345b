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
    }
}
