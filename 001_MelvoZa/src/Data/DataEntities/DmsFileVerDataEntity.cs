using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A version of a file.
    /// </summary>
    public class DmsFileVerDataEntity
    {
        [Key]
        public int FileVerId { get; set; }

        public string FileVerExtName { get; set; }
    }
}
