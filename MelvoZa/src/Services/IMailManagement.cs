using System.Collections.Generic;
using MelvoZa.MailTemplate;

namespace MelvoZa.Services
{
    /// <summary>
    /// Mail: the folders' mail templates.
    /// </summary>
    public partial interface IMailManagement
    {
        int GetFolderTemplates(string token, int folderId, string category, out List<IEDoc2FolderMailTemplate> templates);

        int CreateTemplate(string token, int folderId, string category, string name, string lang, string content, string title);

        int ChangeTemplate(string token, int folderId, string category, string name, string lang, string content, string title);

        int DeleteTemplate(int folderId, string category, string name, string lang);
    }
}
