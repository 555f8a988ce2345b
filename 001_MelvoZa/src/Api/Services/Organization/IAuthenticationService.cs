namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Signing in and the tokens it hands out.
    /// </summary>
    public interface IAuthenticationService
    {
    }
}
