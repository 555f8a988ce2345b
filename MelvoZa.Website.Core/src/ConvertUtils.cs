using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MelvoZa.Website
{
    /// <summary>
    /// Encryption of the values that preview addresses carry: DES (CBC, the key's first 8 bytes as key and IV),
    /// Base64 text.
    /// </summary>
    public static partial class ConvertUtils
    {
        public static string Encrypt(this string text, string key)
        {
            using (DES des = CreateDes(key))
            using (ICryptoTransform encryptor = des.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// The text that Encrypt made; a text that is not such a one comes back as it is.
        /// </summary>
        public static string DecryptDES(this string text, string key)
        {
            try
            {
                using (DES des = CreateDes(key))
                using (ICryptoTransform decryptor = des.CreateDecryptor())
                {
                    byte[] data = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentNullException)
            {
                return text;
            }
        }

        private static DES CreateDes(string key)
        {
            byte[] keyBytes = new byte[8];
            Array.Copy(Encoding.UTF8.GetBytes(key), keyBytes, Math.Min(8, Encoding.UTF8.GetByteCount(key)));
            DES des = DES.Create();
            des.Key = keyBytes;
            des.IV = keyBytes;
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }
    }
}
