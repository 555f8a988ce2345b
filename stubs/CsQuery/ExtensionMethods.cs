// Stand-in for the CsQuery package: CsQuery.ExtensionMethods.ExtensionMethods.RegexReplace, on System.Text.RegularExpressions.
using System.Text.RegularExpressions;

namespace CsQuery.ExtensionMethods
{
    /// <summary>
    /// String extensions of CsQuery.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Replaces every match of the pattern in the text with the replacement.
        /// </summary>
        public static string RegexReplace(this string input, string pattern, string replacement)
        {
            return Regex.Replace(input, pattern, replacement);
        }
    }
}
