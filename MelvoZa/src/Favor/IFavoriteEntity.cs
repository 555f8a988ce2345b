namespace MelvoZa.Favor
{
    /// <summary>
    /// A user's favorite: a file, a folder or a search (FvType, EDoc2FavorateType), FvData its id or search, under the
    /// category FsId (0 at the top).
    /// </summary>
    public interface IFavoriteEntity
    {
        int FvId { get; set; }

        string FvName { get; set; }

        int FvType { get; set; }

        string FvData { get; set; }

        int FsId { get; set; }

        int UserId { get; set; }

        /// <summary>
        /// The permission a favorite of the knowledge map gives.
        /// </summary>
        int FvmPermission { get; set; }
    }

    /// <summary>
    /// A category of a user's favorites.
    /// </summary>
    public interface IFavoriteClassifyEntity
    {
        int FsId { get; set; }

        string FsName { get; set; }

        int FsType { get; set; }

        string FsData { get; set; }

        int UserId { get; set; }
    }

    /// <summary>
    /// The kinds of favorites (IFavoriteEntity.FvType); a category is listed among them as Classify.
    /// </summary>
    public static class EDoc2FavorateType
    {
        public const int Classify = 1;

        public const int OpenFile = 2;

        public const int SearchIcon = 3;

        public const int OpenBox = 4;
    }
}
