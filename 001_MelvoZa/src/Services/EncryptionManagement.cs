using System;

namespace MelvoZa.Services
{
    public class EncryptionManagement : EDoc2ServiceBase, IEncryptionManagement, IBaseManagement
    {
        public string GetDseSecKey()
        {
            throw new System.NotImplementedException();
        }

        public string VtInit()
        {
            throw new System.NotImplementedException();
        }

        public int GetCurrentEncryptHeadSizeByFileInfo(int fileVerId, int fileId, string fileName, out bool isNeedEncryped, bool checkEncrypt)
        {
            throw new NotImplementedException();
        }
    }
}
