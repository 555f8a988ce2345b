namespace MelvoZa.Services
{
    /// <summary>
    /// Encryption engines' keys and encrypted-file heads.
    /// </summary>
    public interface IEncryptionManagement
    {
    }
}
