using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a new user is made from.
    /// </summary>
    public class UserCreateInfo
    {
        public string Account { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// The password, or the hex MD5 of it; empty takes the password strategy's default password.
        /// </summary>
        public string Password { get; set; }

        public string Email { get; set; }

        public Gender Gender { get; set; }

        public DateTime? Birthday { get; set; }

        public string Telephone { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? EnableTime { get; set; }

        public bool EnablePersonFolder { get; set; }

        /// <summary>
        /// The main department's id.
        /// </summary>
        public string MainDid { get; set; }

        public string MainPositionId { get; set; }

        /// <summary>
        /// The ids of all the user's positions.
        /// </summary>
        public List<string> UserPositions { get; set; }

        /// <summary>
        /// The ids of the groups the user is put in.
        /// </summary>
        public List<string> UserGroups { get; set; }

        public long MaxFolderSzie { get; set; }
    }
}
