using MelvoZa.Common;

namespace MelvoZa.Favor
{
    /// <summary>
    /// Whether a user (by number) has a folder or a file among the favorites, in any category (table DmsFavorite).
    /// </summary>
    public partial class EDoc2FavoriteManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2FavoriteManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public int ExistFolderFavorite(int userId, int folderId, out bool exist)
        {
            return ExistFavorite(userId, EDoc2FavorateType.OpenBox, folderId, out exist);
        }

        public int ExistFileFavorite(int userId, int fileId, out bool exist)
        {
            return ExistFavorite(userId, EDoc2FavorateType.OpenFile, fileId, out exist);
        }

        private int ExistFavorite(int userId, int fvType, int id, out bool exist)
        {
            string fvData = id.ToString();
            exist = instance.DataProviderManager.DmsFavoriteDataProvider.QueryCount(f => f.UserId == userId && f.FvType == fvType && f.FvData == fvData) > 0;
            return (int)EDocErrorCode.Success;
        }
    }
}
