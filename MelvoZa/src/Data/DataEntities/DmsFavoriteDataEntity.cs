using System.ComponentModel.DataAnnotations;
using MelvoZa.Favor;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A user's favorite (table DmsFavorite).
    /// </summary>
    public class DmsFavoriteDataEntity : IFavoriteEntity
    {
        [Key]
        public int FvId { get; set; }

        public string FvName { get; set; }

        public int FvType { get; set; }

        public string FvData { get; set; }

        public int FsId { get; set; }

        public int UserId { get; set; }

        public int FvmPermission { get; set; }
    }

    /// <summary>
    /// A category of a user's favorites (table DmsFavoriteClassify).
    /// </summary>
    public class DmsFavoriteClassifyDataEntity : IFavoriteClassifyEntity
    {
        [Key]
        public int FsId { get; set; }

        public string FsName { get; set; }

        public int FsType { get; set; }

        public string FsData { get; set; }

        public int UserId { get; set; }
    }
}
