using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The counts of a user's operations that the indicators score (table DmsUserOperationCount).
    /// </summary>
    public class DmsUserOperationCountDataEntity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int UserId { get; set; }

        public int CollectFileCount { get; set; }
    }
}
