using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.MailTemplate;

namespace MelvoZa.Services
{
    /// <summary>
    /// The mail templates of folders (table DmsFolderMailTemplate): a folder without templates of a category takes
    /// those of its nearest parent that has some (marked Inherit).
    /// </summary>
    public partial class MailManagement : EDoc2ServiceBase, IMailManagement, IBaseManagement
    {
        public int GetFolderTemplates(string token, int folderId, string category, out List<IEDoc2FolderMailTemplate> templates)
        {
            templates = new List<IEDoc2FolderMailTemplate>();
            var folders = _instance.DataProviderManager.DmsFolderDataProvider;
            DmsFolderDataEntity folder = folders.SelectByPrimaryKeys(folderId);
            for (int id = folderId, depth = 0; folder != null; depth++)
            {
                int current = id;
                List<DmsFolderMailTemplateDataEntity> own = _instance.DataProviderManager.DmsFolderMailTemplateDataProvider.Query(t => t.FolderId == current && t.TemplateCategory == category).ToList();
                if (own.Count > 0)
                {
                    bool inherit = depth > 0;
                    templates = own.Select(t => new IEDoc2FolderMailTemplate
                    {
                        FolderId = t.FolderId, TemplateCategory = t.TemplateCategory, TemplateName = t.TemplateName, LanguageCode = t.LanguageCode,
                        TemplateContent = t.TemplateContent, TemplateTitle = t.TemplateTitle, Inherit = inherit,
                    }).ToList();
                    break;
                }
                id = folder.ParentFolderId;
                folder = id == 0 || id == current ? null : folders.SelectByPrimaryKeys(id);
            }
            return 0;
        }

        /// <summary>
        /// Adds a template to the folder; Unsuccessful when the folder does not stand or the template already does.
        /// </summary>
        public int CreateTemplate(string token, int folderId, string category, string name, string lang, string content, string title)
        {
            if (_instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId) == null || Find(folderId, category, name, lang) != null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsFolderMailTemplateDataProvider.Insert(new DmsFolderMailTemplateDataEntity
            {
                FolderId = folderId, TemplateCategory = category, TemplateName = name, LanguageCode = lang, TemplateContent = content, TemplateTitle = title,
            });
            return 0;
        }

        public int ChangeTemplate(string token, int folderId, string category, string name, string lang, string content, string title)
        {
            DmsFolderMailTemplateDataEntity template = Find(folderId, category, name, lang);
            if (template == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            template.TemplateContent = content;
            template.TemplateTitle = title;
            _instance.DataProviderManager.DmsFolderMailTemplateDataProvider.Update(template);
            return 0;
        }

        public int DeleteTemplate(int folderId, string category, string name, string lang)
        {
            DmsFolderMailTemplateDataEntity template = Find(folderId, category, name, lang);
            if (template == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsFolderMailTemplateDataProvider.Delete(template);
            return 0;
        }

        private DmsFolderMailTemplateDataEntity Find(int folderId, string category, string name, string lang)
        {
            return _instance.DataProviderManager.DmsFolderMailTemplateDataProvider.SelectFirstOrDefault(t => t.FolderId == folderId && t.TemplateCategory == category && t.TemplateName == name && t.LanguageCode == lang);
        }
    }
}
