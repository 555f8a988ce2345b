namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int GetTemplate(string token, string category, string name, string lang, out ITemplateInfo template);

        int GetTemplate(string token, string category, string lang, out ITemplateInfo template);

        int RequireDownloadServerAddress(string token, out string serverPath);
    }
}
