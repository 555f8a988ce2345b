using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MelvoZa.Website
{
    /// <summary>
    /// The website's localized strings, read once per language from Lang/website/{lang}.xml in the program's
    /// folder (items &lt;item name="..."&gt;&lt;value&gt;...&lt;/value&gt;&lt;/item&gt;, as in Lang/org).
    /// </summary>
    public static class SR
    {
        private static readonly ConcurrentDictionary<string, Hashtable> resources = new ConcurrentDictionary<string, Hashtable>();

        /// <summary>
        /// The string in the request's language; the name itself when the language has none of that name.
        /// </summary>
        public static string GetString(string name)
        {
            return loadresource(WebsiteUtility.CurUserLanguage)[name] as string ?? name;
        }

        /// <summary>
        /// The strings of the language by name (zh-cn when none is given); empty when it has no file.
        /// </summary>
        public static Hashtable loadresource(string lang)
        {
            return resources.GetOrAdd(string.IsNullOrEmpty(lang) ? "zh-cn" : lang.ToLowerInvariant(), key =>
            {
                string path = Path.Combine(AppContext.BaseDirectory, "Lang", "website", Path.GetFileName(key) + ".xml");
                var strings = new Hashtable();
                if (File.Exists(path))
                {
                    foreach (XElement item in XDocument.Load(path).Root.Elements().Where(e => e.Name.LocalName == "item"))
                    {
                        strings[(string)item.Attribute("name")] = item.Elements().FirstOrDefault(e => e.Name.LocalName == "value")?.Value;
                    }
                }
                return strings;
            });
        }
    }
}
