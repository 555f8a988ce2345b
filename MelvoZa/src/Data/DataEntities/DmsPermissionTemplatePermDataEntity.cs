using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A member's permissions in a permission template (table DmsPermissionTemplate).
    /// </summary>
    public class DmsPermissionTemplatePermDataEntity
    {
        [Key]
        public int PermId { get; set; }

        public int TemplateId { get; set; }

        public int MemberTemplateId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime ExpiredTime { get; set; }

        public int PermFiles { get; set; }

        public int PermFolders { get; set; }

        public int PermFileVers { get; set; }

        public int PermCateId { get; set; }

        public int PermFileAttachs { get; set; }
    }
}
