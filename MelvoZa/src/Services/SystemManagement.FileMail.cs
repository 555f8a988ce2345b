using System.Linq;

namespace MelvoZa.Services
{
    /// <summary>
    /// The mail templates and the address that the mails which send files name.
    /// </summary>
    public partial class SystemManagement
    {
        /// <summary>
        /// The template of the category, name and language (null when none).
        /// </summary>
        public int GetTemplate(string token, string category, string name, string lang, out ITemplateInfo template)
        {
            template = ToTemplateInfo(FindTemplate(category, name, lang));
            return 0;
        }

        /// <summary>
        /// The first template of the category in the language (null when none).
        /// </summary>
        public int GetTemplate(string token, string category, string lang, out ITemplateInfo template)
        {
            template = ToTemplateInfo(_instance.DataProviderManager.DmsTemplateDataProvider.Query(t => t.Category == category && t.LanguageCode == lang).OrderBy(t => t.Name).FirstOrDefault());
            return 0;
        }

        private static ITemplateInfo ToTemplateInfo(Data.DataEntities.DmsTemplateDataEntity t)
        {
            return t == null ? null : new ITemplateInfo { Category = t.Category, Name = t.Name, LanguageCode = t.LanguageCode, Content = t.Content };
        }

        /// <summary>
        /// The address the links of mails open at: the instance's external address (setting PublishExternalAddress).
        /// </summary>
        public int RequireDownloadServerAddress(string token, out string serverPath)
        {
            serverPath = _instance.InstanceConfiguration.PublishExternalAddress;
            return 0;
        }
    }
}
