using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A position of the organisation (table PositionModel).
    /// </summary>
    public class PositionModel
    {
        [Key]
        public int IdentityId { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Remark { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// The place among the positions of the same parent (lower first).
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// The parent position's id; empty for the top position.
        /// </summary>
        public string ParentId { get; set; }

        public string DepartmentId { get; set; }

        public string CreatorId { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? EnableTime { get; set; }

        public DateTime? ExpirationTime { get; set; }
    }
}
