using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A user of the organisation (table UserModel).
    /// </summary>
    public class UserModel
    {
        [Key]
        public int IdentityId { get; set; }

        public string ID { get; set; }

        public string Account { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// The upper-case hex MD5 of the password.
        /// </summary>
        public string Password { get; set; }

        public string Email { get; set; }

        public int Status { get; set; }

        public int Role { get; set; }

        public int Gender { get; set; }

        public DateTime? Birthday { get; set; }

        public string Telephone { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? EnableTime { get; set; }

        public DateTime PasswordLastChangeTime { get; set; }

        public int PasswordWrongCount { get; set; }

        public string Lang { get; set; }

        public bool EnablePersonFolder { get; set; }

        public long MaxFolderSzie { get; set; }

        public string MainDepartmentId { get; set; }

        public string MainPositionId { get; set; }

        public string Remark { get; set; }

        /// <summary>
        /// The place among the users of a list (lower first).
        /// </summary>
        public int Sort { get; set; }

        public string SecretKey { get; set; }

        public bool GAStatus { get; set; }

        /// <summary>
        /// The security level of the user (a SecLevelId of the security levels).
        /// </summary>
        public int SecLevel { get; set; }

        public int TopPersonalFolderId { get; set; }

        public string CreatorId { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
