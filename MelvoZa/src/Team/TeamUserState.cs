namespace MelvoZa.Team
{
    /// <summary>
    /// The states of a team member (TeamUserInfo.UserStatus): Enable while the member is in the team.
    /// </summary>
    public enum TeamUserState
    {
        Enable = 1
    }
}
