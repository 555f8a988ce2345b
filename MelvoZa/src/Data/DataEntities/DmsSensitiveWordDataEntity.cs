using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An entry of sensitive words (comma-separated), and whether file names and contents are matched against it.
    /// </summary>
    public class DmsSensitiveWordDataEntity
    {
        [Key]
        public int AutoId { get; set; }

        [StringLength(4000)]
        public string KeywordStr { get; set; }

        public bool MatchFileContent { get; set; }

        public bool MatchFileName { get; set; }
    }
}
