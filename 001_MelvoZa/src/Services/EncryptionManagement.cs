using System;

namespace MelvoZa.Services
{
    public partial class EncryptionManagement : EDoc2ServiceBase, IEncryptionManagement, IBaseManagement
    {
        public string GetDseSecKey()
        {
            throw new System.NotImplementedException();
        }

        public string VtInit()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Whether a download of the file must be encrypted: never, as no encryption engine is installed on this
        /// server (see EncryptedEngine).
        /// </summary>
        public int GetCurrentEncryptHeadSizeByFileInfo(int fileVerId, int fileId, string fileName, out bool isNeedEncryped, bool checkEncrypt)
        {
            isNeedEncryped = false;
            return 0;
        }
    }
}
