using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What an administrator changes of a user; made from the user as it is.
    /// </summary>
    public class UserChangeInfo
    {
        public UserChangeInfo(UserInfo user)
        {
            ID = user.ID;
            Name = user.Name;
            Code = user.Code;
            Email = user.Email;
            Gender = user.Gender;
            Birthday = user.Birthday;
            Telephone = user.Telephone;
            Mobile = user.Mobile;
            Fax = user.Fax;
            ExpirationDate = user.ExpirationDate;
            EnableTime = user.EnableTime;
            Remark = user.Remark;
            EnablePersonFolder = user.EnablePersonFolder;
            MaxFolderSzie = user.MaxFolderSzie;
            MainDid = user.MainDepartmentId;
            MainPositionId = user.MainPositionId;
            Sort = user.Sort;
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Email { get; set; }

        public Gender Gender { get; set; }

        public DateTime? Birthday { get; set; }

        public string Telephone { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? EnableTime { get; set; }

        public string Remark { get; set; }

        public bool EnablePersonFolder { get; set; }

        public long MaxFolderSzie { get; set; }

        /// <summary>
        /// The main department's id; empty takes the department of the main position.
        /// </summary>
        public string MainDid { get; set; }

        public string MainPositionId { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// The positions the user holds besides those already held; null leaves them as they are.
        /// </summary>
        public List<UserPositionDto> UserPositions { get; set; }

        /// <summary>
        /// The ids of the groups the user is in (null leaves them as they are).
        /// </summary>
        public List<string> UserGroups { get; set; }
    }
}
