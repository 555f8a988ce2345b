using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user of the organisation.
    /// </summary>
    public class UserInfo : BasicInfo
    {
        public virtual string ThirdPartId { get; set; }

        /// <summary>
        /// The category of the user's favorites that the client opens first: 0, the top of them.
        /// </summary>
        public virtual int FavoriteId { get; set; }

        /// <summary>
        /// The stored password: the upper-case hex MD5 of the password.
        /// </summary>
        public virtual string Password { get; set; }

        public virtual Gender Gender { get; set; }

        public virtual DateTime? Birthday { get; set; }

        public virtual string Telephone { get; set; }

        public virtual string Mobile { get; set; }

        public virtual string Fax { get; set; }

        public virtual DateTime? ExpirationDate { get; set; }

        public virtual DateTime? EnableTime { get; set; }

        public virtual DateTime PasswordLastChangeTime { get; set; }

        public virtual int PasswordWrongCount { get; set; }

        public virtual bool Signed { get; set; }

        /// <summary>
        /// The user's language ("zh-cn", "en", ...); empty when the user has not chosen one.
        /// </summary>
        public virtual string Lang { get; set; }

        public virtual bool EnablePersonFolder { get; set; }

        public virtual long MaxFolderSzie { get; set; }

        public virtual int SecLevel { get; set; }

        public virtual string MainDepartmentId { get; set; }

        public virtual int MainDepartmentIdentityId { get; set; }

        public virtual string MainDepartmentName { get; set; }

        public virtual string MainPositionId { get; set; }

        public virtual int MainPositionIdentityId { get; set; }

        public virtual string MainPositionName { get; set; }

        public virtual int Sort { get; set; }

        /// <summary>
        /// The key the user's authenticator app makes its one-time passwords from.
        /// </summary>
        public virtual string SecretKey { get; set; }

        /// <summary>
        /// Whether the user has set up its authenticator app.
        /// </summary>
        public virtual bool GAStatus { get; set; }

        /// <summary>
        /// The id of the user's personal top folder; 0 while it has none.
        /// </summary>
        public virtual int TopPersonalFolderId { get; set; }
    }
}
