using System.Linq;

namespace MelvoZa.Common.Validate
{
    /// <summary>
    /// Checks a password against the "complicated" rule of the password strategy.
    /// </summary>
    public static class PasswordComplexValidator
    {
        /// <summary>
        /// Whether the password has letters, digits and other characters.
        /// </summary>
        public static bool Validate(string password)
        {
            return !string.IsNullOrEmpty(password)
                && password.Any(char.IsLetter)
                && password.Any(char.IsDigit)
                && password.Any(c => !char.IsLetterOrDigit(c));
        }
    }
}
