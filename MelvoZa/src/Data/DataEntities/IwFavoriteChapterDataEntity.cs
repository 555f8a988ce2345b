using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A favorite chapter of the InWriter clients (table IwFavoriteChapter): a page of a file version.
    /// </summary>
    public class IwFavoriteChapterDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string ChapterId { get; set; }

        public string FileVerId { get; set; }

        public float Sort { get; set; }
    }
}
