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

        public string UserId { get; set; }
    }
}
