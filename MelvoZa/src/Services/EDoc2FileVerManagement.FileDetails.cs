using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class EDoc2FileVerManagement
    {
        /// <summary>
        /// Ends the making of the file's last version, as Complete does.
        /// </summary>
        public int NewComplete(string token, int regionId, bool isNewFile, long fileSize, IEDoc2File file, UserInfo user)
        {
            return Complete(token, isNewFile, fileSize, file.FileLastVerId, regionId);
        }
    }
}
