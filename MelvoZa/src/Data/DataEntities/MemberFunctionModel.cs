using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The right of one member on a function (table MemberFunctionModel).
    /// </summary>
    public class MemberFunctionModel
    {
        [Key]
        public int Id { get; set; }

        public string FunctionId { get; set; }

        public string MemberId { get; set; }

        public int MemberType { get; set; }

        public int PermissionValue { get; set; }
    }
}
