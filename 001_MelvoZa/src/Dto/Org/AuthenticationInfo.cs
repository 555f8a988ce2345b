namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a user signs in with.
    /// </summary>
    public class AuthenticationInfo
    {
    }
}
