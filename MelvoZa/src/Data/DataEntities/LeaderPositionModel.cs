using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A leader position of a position (table LeaderPositionModel).
    /// </summary>
    public class LeaderPositionModel
    {
        [Key]
        public int Id { get; set; }

        public string PositionId { get; set; }

        public string LeaderPositionId { get; set; }
    }
}
