namespace MelvoZa.Services
{
    public partial interface IMailManagement
    {
        int SendInnerLinkMail(string token, int entryId, int entryType, string userInfo, string message);
    }
}
