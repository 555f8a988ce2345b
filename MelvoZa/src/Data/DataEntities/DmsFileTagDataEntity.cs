using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The tag set on a file (one a file).
    /// </summary>
    public class DmsFileTagDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileId { get; set; }

        [StringLength(4000)]
        public string FileTagContent { get; set; }
    }
}
