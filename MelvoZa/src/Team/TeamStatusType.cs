namespace MelvoZa.Team
{
    /// <summary>
    /// The states of a team (TeamInfo.TeamStatus).
    /// </summary>
    public enum TeamStatusType
    {
        Normal = 1
    }
}
