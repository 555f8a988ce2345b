namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The client a user signs in from.
    /// </summary>
    public class AuthenticationClientInfo
    {
    }
}
