using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sign-in of the virtual-drive client.
    /// </summary>
    public partial interface IOrgnizationManagement
    {
        int CheckLoginValidateCode(LoginStrategyInfo strategy, string account, string password, string validateCode, string userHostAddress, AuthenticationClientType clientType);

        int LoginByClient(string domainIp, string account, string password, string userHostAddress, int clientType, string clientId, ref string token);

        int SendLoginValidateCode(string key);

        int LogoutWs(string token);
    }
}
