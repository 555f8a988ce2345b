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
    }
}
