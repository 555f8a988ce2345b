using System.Text.RegularExpressions;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Fills the custom placeholders of watermark texts: /param{name} takes the value of the request's parameter
    /// of that name (empty when the request has none).
    /// </summary>
    public class MarkManager
    {
        private static readonly Regex ParamPlaceholder = new Regex(@"/param\{([^}]*)\}", RegexOptions.Compiled);

        public static MarkManager Instance { get; } = new MarkManager();

        public string Process(ProcessArgs args)
        {
            return ParamPlaceholder.Replace(args.OrginText, match =>
                args.ExtraParams != null && args.ExtraParams.TryGetValue(match.Groups[1].Value, out string value) ? value : "");
        }
    }
}
