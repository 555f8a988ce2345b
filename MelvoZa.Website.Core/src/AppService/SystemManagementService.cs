using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Website.WebControls;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The system settings page's data as the settings handlers build it, for the token's user.
    /// </summary>
    public class SystemManagementService : SystemManager
    {
        public Dictionary<string, object> GetInstanceConfigDict(string token, InstanceConfigInfo config)
        {
            return GetInstanceConfigDict(config);
        }

        public List<ILanguageInfo> GetLanguageList(string token)
        {
            return GetLanguageList();
        }

        public List<ITemplateInfo> GetSysAllTemplate(string token)
        {
            return GetSysAllTemplate();
        }

        public List<ITemplateInfo> GetSysAllMailTitle(string token)
        {
            return GetSysAllMailTitle();
        }
    }
}
