using System;

namespace MelvoZa.Website
{
    /// <summary>
    /// Encryption of the values that preview addresses carry.
    /// </summary>
    public static class ConvertUtils
    {
        public static string DecryptDES(this string text, string key)
        {
            throw new NotImplementedException();
        }
    }
}
