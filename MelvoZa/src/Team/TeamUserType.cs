namespace MelvoZa.Team
{
    /// <summary>
    /// The kinds of team members (TeamUserInfo.UserType).
    /// </summary>
    public enum TeamUserType
    {
        Owner = 1,
        Outside = 4
    }
}
