using System;

namespace MelvoZa.Website
{
    /// <summary>
    /// The website's localized strings.
    /// </summary>
    public static class SR
    {
        public static string GetString(string name)
        {
            throw new NotImplementedException();
        }
    }
}
