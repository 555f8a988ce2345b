using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The product information (names of the product and of its document spaces) in a language, from the settings
    /// named "{item}_{language}" (such as "productName_zh-cn").
    /// </summary>
    public class ProdMesManager
    {
        /// <summary>
        /// The product information in the request's language.
        /// </summary>
        public Dictionary<string, object> GetProdMesPage()
        {
            return GetProdVDMesPage(WebsiteUtility.CurUserLanguage);
        }

        public Dictionary<string, object> GetProdVDMesPage(string lang)
        {
            var result = new Dictionary<string, object>();
            result["ProductName"] = GetValue("productName_" + lang);
            result["ProductShortName"] = GetValue("productShortName_" + lang);
            result["DocFuncCompanyName"] = GetValue("docFuncCompany_" + lang);
            result["DocFuncPersonalName"] = GetValue("docFuncPersonal_" + lang);
            result["DocFuncTeamName"] = GetValue("docFuncTeam_" + lang);
            result["DocFuncMapName"] = GetValue("docFuncMap_" + lang);
            result["ProductCompanyMes"] = GetValue("productCompanyMes");
            result["CompanyWebsite"] = GetValue("CompanyWebsite");
            return result;
        }

        private static string GetValue(string name)
        {
            return WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue(name, string.Empty);
        }
    }
}
