namespace MelvoZa.Services
{
    /// <summary>
    /// Decryption of files that an encryption engine stored encrypted.
    /// </summary>
    public interface IFileDecryptManagement
    {
    }
}
