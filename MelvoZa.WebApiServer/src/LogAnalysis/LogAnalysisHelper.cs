using MelvoZa.Api.Configuration;
using MelvoZa.Package.Log;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelvoZa.LogAnalysis
{
    /// <summary>
    /// The call log for analysis: off unless the setting "LogAnalysis:Enabled" is true; the setting
    /// "LogAnalysis:Patterns" (comma-separated regular expressions on "Module.Method") picks the calls, all when empty.
    /// </summary>
    public static class LogAnalysisHelper
    {
        public static bool IsInfoEnabled()
        {
            return string.Equals(ConfigManager.Get("LogAnalysis:Enabled", "false"), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the call of that method through that entry point is to be recorded.
        /// </summary>
        public static bool CheckRule(PatternInterceptModuleEnum module, string methodName)
        {
            string patterns = ConfigManager.Get("LogAnalysis:Patterns", "");
            if (string.IsNullOrWhiteSpace(patterns))
            {
                return true;
            }
            string target = module + "." + methodName;
            return patterns.Split(',')
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .Any(p => Regex.IsMatch(target, p, RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Writes the call to the log, at Error level when isError.
        /// </summary>
        public static void WriteLog(LogAnalysisMessageModel model, bool isError)
        {
            string message = JsonConvert.SerializeObject(model);
            if (isError)
            {
                LogManager.Error("LogAnalysis", message);
            }
            else
            {
                LogManager.Info("LogAnalysis", message);
            }
        }
    }
}
