using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A user in a group (table GroupMemberModel).
    /// </summary>
    public class GroupMemberModel
    {
        [Key]
        public int Id { get; set; }

        public string GroupId { get; set; }

        /// <summary>
        /// The id of the member: a user, or the department or position MemberType names.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The kind of member (MemberType); 0 is taken as a user.
        /// </summary>
        public int MemberType { get; set; }
    }
}
