using System;

namespace MelvoZa.Services
{
    public partial class EncryptionManagement : EDoc2ServiceBase, IEncryptionManagement, IBaseManagement
    {
        /// <summary>
        /// The key of the Dse engine: none (null), as no such engine is installed on this server (see EncryptedEngine).
        /// </summary>
        public string GetDseSecKey()
        {
            return null;
        }

        /// <summary>
        /// The initialisation vector of the VtExt engine: none (null), as no such engine is installed on this server.
        /// </summary>
        public string VtInit()
        {
            return null;
        }

        /// <summary>
        /// Whether a download of the file must be encrypted: never, as no engine that encrypts downloads is installed
        /// on this server (the DRM engine of EncryptedEngine packs only the files sent out encrypted).
        /// </summary>
        public int GetCurrentEncryptHeadSizeByFileInfo(int fileVerId, int fileId, string fileName, out bool isNeedEncryped, bool checkEncrypt)
        {
            isNeedEncryped = false;
            return 0;
        }
    }
}
