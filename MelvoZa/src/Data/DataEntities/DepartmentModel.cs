using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A department of the organisation (table DepartmentModel).
    /// </summary>
    public class DepartmentModel
    {
        [Key]
        public int IdentityId { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Remark { get; set; }

        /// <summary>
        /// The place among the departments of the same parent (lower first).
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// The parent department's id; empty for the top department.
        /// </summary>
        public string ParentId { get; set; }

        public string ManagerPositionId { get; set; }

        public string CreatorId { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
