using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileVerManagement
    {
        int NewComplete(string token, int regionId, bool isNewFile, long fileSize, IEDoc2File file, UserInfo user);
    }
}
