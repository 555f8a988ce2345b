using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A group of users (table GroupModel).
    /// </summary>
    public class GroupModel
    {
        [Key]
        public int IdentityId { get; set; }

        public string ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Remark { get; set; }

        public int GroupType { get; set; }

        /// <summary>
        /// The id of the group this group is a member of; empty for a top group.
        /// </summary>
        public string ParentId { get; set; }

        public string CreatorId { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
