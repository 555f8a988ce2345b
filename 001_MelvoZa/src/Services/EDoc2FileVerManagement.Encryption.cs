using System;

namespace MelvoZa.Services
{
    public partial class EDoc2FileVerManagement
    {
        public int EncryptUpdateEntity(int fileVerId, bool fileCipherText, long fileSize, string fileEntityId)
        {
            throw new NotImplementedException();
        }

        public int EncryptedComplete(string token, int fileVerId, int status, int sourceRegionId, string address)
        {
            throw new NotImplementedException();
        }
    }
}
