using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// Sign-in and the tokens it gives.
    /// </summary>
    public partial interface IAuthenticationService
    {
        /// <summary>
        /// Signs the account in and returns its new token.
        /// </summary>
        string SignIn(AuthenticationInfo authenticationInfo, AuthenticationClientInfo clientInfo);

        /// <summary>
        /// The user the token stands for; null when no signed-in user has the token.
        /// </summary>
        UserInfo GetAuthenticatedUser(string token);

        bool TryAuthenticateToken(string token);

        /// <summary>
        /// Whether the token is signed in; result is 0 when it is, else a non-zero code.
        /// </summary>
        bool IsLogin(string token, out int result);
    }
}
