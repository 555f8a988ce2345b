using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A member of a team (table DmsTeamUser): the kind of member (TeamUserType: 1 the owner, 4 an outside user) and
    /// the state (1 in the team, 3 left it), with the reason given on leaving.
    /// </summary>
    public class DmsTeamUserDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int TeamId { get; set; }

        public int UserId { get; set; }

        public int UserType { get; set; }

        public int UserStatus { get; set; }

        public DateTime JoinTime { get; set; }

        public string ExitReason { get; set; }
    }
}
