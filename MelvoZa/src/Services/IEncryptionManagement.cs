namespace MelvoZa.Services
{
    /// <summary>
    /// Encryption engines' keys and encrypted-file heads.
    /// </summary>
    public partial interface IEncryptionManagement
    {
        /// <summary>The key of the Dse encryption engine.</summary>
        string GetDseSecKey();

        /// <summary>Sets up the VtExt encryption engine and answers its key.</summary>
        string VtInit();

        int GetCurrentEncryptHeadSizeByFileInfo(int fileVerId, int fileId, string fileName, out bool isNeedEncryped, bool checkEncrypt);
    }
}
