using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The content-analysis state of a file (table DmsCAnalyzerState): 1 done, 2 failed, 3 waiting for confirmation.
    /// </summary>
    public class DmsCAnalyzerStateDataEntity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int FileId { get; set; }

        public int State { get; set; }
    }
}
