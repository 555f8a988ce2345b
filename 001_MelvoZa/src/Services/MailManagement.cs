using System;
using System.Collections.Generic;
using MelvoZa.MailTemplate;

namespace MelvoZa.Services
{
    public class MailManagement : EDoc2ServiceBase, IMailManagement, IBaseManagement
    {
        public int GetFolderTemplates(string token, int folderId, string category, out List<IEDoc2FolderMailTemplate> templates)
        {
            throw new NotImplementedException();
        }

        public int CreateTemplate(string token, int folderId, string category, string name, string lang, string content, string title)
        {
            throw new NotImplementedException();
        }

        public int ChangeTemplate(string token, int folderId, string category, string name, string lang, string content, string title)
        {
            throw new NotImplementedException();
        }

        public int DeleteTemplate(int folderId, string category, string name, string lang)
        {
            throw new NotImplementedException();
        }
    }
}
