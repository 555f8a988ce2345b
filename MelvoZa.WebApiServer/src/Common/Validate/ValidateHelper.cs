using System.Text.RegularExpressions;

namespace MelvoZa.Common.Validate
{
    /// <summary>
    /// Checks of entered values.
    /// </summary>
    public static class ValidateHelper
    {
        private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsEmail(string value)
        {
            return !string.IsNullOrEmpty(value) && emailPattern.IsMatch(value);
        }
    }
}
