namespace MelvoZa.Team
{
    /// <summary>
    /// A user's membership of a team.
    /// </summary>
    public class TeamUserInfo
    {
        public int UserType { get; set; }

        public int UserStatus { get; set; }
    }
}
