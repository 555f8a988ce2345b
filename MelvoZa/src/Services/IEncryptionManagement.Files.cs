using System.Collections.Generic;
using MelvoZa.Encryption;

namespace MelvoZa.Services
{
    public partial interface IEncryptionManagement
    {
        int GetEncryptByFileStateAndEncryptState(int topNum, int fileState, int encryptState, int regionId, out List<EDoc2Encryption> encryptions);
    }
}
