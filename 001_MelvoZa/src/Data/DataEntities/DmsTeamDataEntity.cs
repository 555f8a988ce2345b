using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A team (table DmsTeam).
    /// </summary>
    public class DmsTeamDataEntity
    {
        [Key]
        public int TeamId { get; set; }

        public int TeamOwner { get; set; }
    }
}
