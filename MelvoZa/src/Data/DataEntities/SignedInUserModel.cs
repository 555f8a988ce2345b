using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A token given at sign-in and the user it stands for (table SignedInUserModel).
    /// </summary>
    public class SignedInUserModel
    {
        [Key]
        public string Token { get; set; }

        public string UserId { get; set; }

        public int UserIdentityId { get; set; }

        public int ClientType { get; set; }

        public string ClientId { get; set; }

        public string ClientIP { get; set; }

        public DateTime SignInTime { get; set; }
    }
}
