using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One signed-in session: who, from which kind of client and address, since when.
    /// </summary>
    public class OnlineUserInfo
    {
        public string Token { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// The user's name and account, as "name(account)".
        /// </summary>
        public string NameAccount { get; set; }

        /// <summary>
        /// The kind of client (AuthenticationClientType).
        /// </summary>
        public int LoginType { get; set; }

        public string LoginIP { get; set; }

        public DateTime LoginTime { get; set; }
    }
}
