using System;
using System.Security.Cryptography;
using System.Text;

namespace MelvoZa.Common
{
    /// <summary>
    /// Hashes and encodings of texts (UTF-8).
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// The MD5 of the text as 32 lower-case hex digits.
        /// </summary>
        public static string MD5Encode(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// The same as MD5Encode.
        /// </summary>
        public static string MD5Encoding(string text)
        {
            return MD5Encode(text);
        }

        /// <summary>
        /// The text's UTF-8 bytes in Base64.
        /// </summary>
        public static string EncodingToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
