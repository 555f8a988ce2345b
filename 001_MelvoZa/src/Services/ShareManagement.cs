using System;

namespace MelvoZa.Services
{
    public class ShareManagement : EDoc2ServiceBase, IShareManagement, IBaseManagement
    {
        public int HashSharePermission(string token, int shareId, int permission, int fileId, out bool result)
        {
            throw new NotImplementedException();
        }
    }
}
