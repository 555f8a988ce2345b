namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Whether a user signed in within a report's time span.
    /// </summary>
    public enum LoginStatus
    {
        LoggedIn = 0,
        NotLoggedIn = 1
    }
}
