using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A local control of the security scan: for the users and departments of UserScope (JSON: "userIds",
    /// "detpIds"), the paths and processes allowed to reach documents and the access types refused.
    /// </summary>
    public class ScanLocalControl
    {
        public int ScanLocalControlId { get; set; }

        public string UserScope { get; set; }

        public string AllowAccessPaths { get; set; }

        public string AllowAccessProcess { get; set; }

        public string DisallowedAccessType { get; set; }

        public bool IsEnabled { get; set; }

        public int CreateOperator { get; set; }

        public DateTime CreateTime { get; set; }

        public int ModifyOperator { get; set; }

        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// The names of the members of the scope, as the list shows them (not stored).
        /// </summary>
        public string MemberNames { get; set; }

        /// <summary>
        /// The members of the scope with their names, as JSON (not stored).
        /// </summary>
        public string MemberInfo { get; set; }
    }
}
