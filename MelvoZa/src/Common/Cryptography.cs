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

        /// <summary>
        /// The text whose UTF-8 bytes the Base64 holds.
        /// </summary>
        public static string DecodingFromBase64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty));
        }

        /// <summary>
        /// The text encrypted with AES (CBC, PKCS7) under the SHA-256 of the key, the random IV before it, in Base64.
        /// </summary>
        public static string AESEncrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), aes.IV);
                byte[] output = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(output, 0);
                cipher.CopyTo(output, aes.IV.Length);
                return Convert.ToBase64String(output);
            }
        }
    }
}
