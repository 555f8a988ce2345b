using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// How a region synchronisation plan runs: its threads, the size of each block it sends, when it begins.
    /// </summary>
    public class RegionSyncConfigDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int PlanId { get; set; }

        public int ThreadCount { get; set; }

        public int ByteSize { get; set; }

        public string BeginDate { get; set; }
    }
}
