using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A team (table DmsTeam): a folder directly in the teams' top folder (the team's id is the folder's), its name,
    /// owner and icon.
    /// </summary>
    public class DmsTeamDataEntity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int TeamId { get; set; }

        public int TeamOwner { get; set; }

        public string TeamName { get; set; }

        public int TeamStatus { get; set; }

        [StringLength(2000)]
        public string TeamRemark { get; set; }

        public int FolderId { get; set; }

        public int TeamCreateOperator { get; set; }

        public DateTime TeamCreateTime { get; set; }

        public DateTime TeamModifyTime { get; set; }

        public DateTime? TeamIconModifyTime { get; set; }

        public byte[] TeamIcon { get; set; }
    }
}
