using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What every member of the organisation (user, department, position, group) has: its ids and name.
    /// </summary>
    public class OrgBasicInfo
    {
        /// <summary>
        /// The member's id (a 32-character guid, or a fixed id the code names).
        /// </summary>
        public virtual string ID { get; set; }

        /// <summary>
        /// The member's number, given by the database.
        /// </summary>
        public virtual int IdentityId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Code { get; set; }

        public virtual string Remark { get; set; }

        public virtual string CreatorId { get; set; }

        public virtual DateTime CreateTime { get; set; }
    }
}
