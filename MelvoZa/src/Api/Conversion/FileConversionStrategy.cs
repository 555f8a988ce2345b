using System.Collections.Generic;

namespace MelvoZa.Api.Conversion
{
    /// <summary>
    /// The rules that decide which files are converted for preview (stored as JSON in setting "ConversionStrategyConfig").
    /// </summary>
    public class FileConversionStrategy
    {
        public List<Dictionary<string, object>> StrategyRuleList { get; set; }
    }
}
