using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Favor
{
    /// <summary>
    /// A user's favorite of a file or a folder (its id as the favorite's data), as the virtual drive's handlers
    /// read it; null when there is none.
    /// </summary>
    public partial class EDoc2FavoriteManager
    {
        public int GetFavorFileNodeByData(int userId, string fvData, out DmsFavoriteDataEntity favorite)
        {
            return GetFavorNodeByData(userId, EDoc2FavorateType.OpenFile, fvData, out favorite);
        }

        public int GetFavorFolderNodeByData(int userId, string fvData, out DmsFavoriteDataEntity favorite)
        {
            return GetFavorNodeByData(userId, EDoc2FavorateType.OpenBox, fvData, out favorite);
        }

        private int GetFavorNodeByData(int userId, int fvType, string fvData, out DmsFavoriteDataEntity favorite)
        {
            favorite = instance.DataProviderManager.DmsFavoriteDataProvider.SelectFirstOrDefault(f => f.UserId == userId && f.FvType == fvType && f.FvData == fvData);
            return (int)EDocErrorCode.Success;
        }
    }
}
