using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A search of users: by the text their name or account holds or starts with, within one department,
    /// position or group (and, with IsChild, the departments or positions below it), in one state.
    /// </summary>
    public class OrgQueryInfo
    {
        public string SearchContent { get; set; }

        public bool IsStartWith { get; set; }

        public bool IsChild { get; set; }

        /// <summary>
        /// Leaves out the administrators and the system user.
        /// </summary>
        public bool HideAdmin { get; set; }

        /// <summary>
        /// The state the users are in; null for any state.
        /// </summary>
        public UserStatus? Status { get; set; }

        /// <summary>
        /// The id of the department, position or group (OrgType) the users are in; empty for all users.
        /// </summary>
        public string OrgId { get; set; }

        public OrganizationType OrgType { get; set; }

        public OrganizationOrder OrderBy { get; set; }

        public bool Descending { get; set; }

        /// <summary>
        /// Finds the text anywhere in the name or account, not only at the start.
        /// </summary>
        public bool IsLike { get; set; }

        /// <summary>
        /// Lists the users from outside the organisation too.
        /// </summary>
        public bool DisplayExternalUser { get; set; }

        /// <summary>
        /// Only the users whose account holds this text.
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// Only the users whose name holds this text.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Only the users created in this time span.
        /// </summary>
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }
}
