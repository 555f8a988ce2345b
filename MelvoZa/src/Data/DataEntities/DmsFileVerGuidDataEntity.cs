using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A stored file made from a file version (such as a conversion), named by its key.
    /// </summary>
    public class DmsFileVerGuidDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FileVerId { get; set; }

        public string ConvKey { get; set; }

        public string FileExtName { get; set; }
    }
}
