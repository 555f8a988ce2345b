using System;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class EDoc2FileVerManagement
    {
        public int NewComplete(string token, int regionId, bool isNewFile, long fileSize, IEDoc2File file, UserInfo user)
        {
            throw new NotImplementedException();
        }
    }
}
