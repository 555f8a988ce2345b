using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Conversion
{
    /// <summary>
    /// The converters of the preview (file ConverterConfig.json beside the program).
    /// </summary>
    public class ConverterConfigurations
    {
        public List<ConverterItem> ConverterItems { get; set; } = new List<ConverterItem>();

        public ConverterItem LookupItem(string type)
        {
            return ConverterItems.FirstOrDefault(c => c.Type == type);
        }

        /// <summary>
        /// The extensions (".docx") that the converters enabled for the platform (1 the browser, 2 the app, 4 the
        /// mobile browser) preview.
        /// </summary>
        public string[] GetAllSupportExts(int browserPlatform)
        {
            return ConverterItems.Where(c => (browserPlatform == 1 && c.Enabled) || (browserPlatform == 2 && c.APPEnabled) || (browserPlatform == 4 && c.H5Enabled))
                .SelectMany(c => (c.SupportExts ?? string.Empty).Split(',', System.StringSplitOptions.RemoveEmptyEntries)).Distinct().ToArray();
        }
    }
}
