namespace MelvoZa.Services
{
    public partial interface IShareManagement
    {
        bool IsMatchSharePermission(int fileId, string shareCode, string token);

        bool IsMatchSecStrategy(int securityLevelId, string token);
    }
}
