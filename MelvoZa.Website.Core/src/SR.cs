using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MelvoZa.Website
{
    /// <summary>
    /// The website's localized strings: the items of Lang/website/{language}.xml in the program's folder (the
    /// format of the organisation's string files). An unknown name returns the name itself.
    /// </summary>
    public static class SR
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, string>> resources = new ConcurrentDictionary<string, Dictionary<string, string>>();

        public static string GetString(string name)
        {
            string lang;
            try
            {
                lang = WebsiteUtility.CurUserLanguage;
            }
            catch (NullReferenceException)
            {
                lang = "zh-cn";
            }
            return resources.GetOrAdd(lang, Load).TryGetValue(name, out string value) ? value : name;
        }

        /// <summary>
        /// All strings of the language (zh-cn when none is given), by name.
        /// </summary>
        public static Hashtable loadresource(string lang)
        {
            return new Hashtable(resources.GetOrAdd(string.IsNullOrEmpty(lang) ? "zh-cn" : lang, Load));
        }

        private static Dictionary<string, string> Load(string lang)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Lang", "website", lang + ".xml");
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            return XDocument.Load(path).Root.Elements().Where(e => e.Name.LocalName == "item")
                .GroupBy(e => (string)e.Attribute("name") ?? string.Empty)
                .ToDictionary(g => g.Key, g => (string)g.Last().Elements().FirstOrDefault(v => v.Name.LocalName == "value"));
        }
    }
}
