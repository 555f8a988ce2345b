using System;

namespace MelvoZa.Common
{
    /// <summary>
    /// The code that lets server code of this process sign in on behalf of an account without its password.
    /// </summary>
    public class AccessToken
    {
        private static readonly string code = Guid.NewGuid().ToString("N");

        public string GetAccessToken()
        {
            return code;
        }

        /// <summary>
        /// Whether the code is this process's access code.
        /// </summary>
        public static bool IsValid(string accessToken)
        {
            return accessToken == code;
        }
    }
}
