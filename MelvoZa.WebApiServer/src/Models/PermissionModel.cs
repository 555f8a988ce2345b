/*
 * Copies one PermissionInfo into a web model: member id, name and type, the object type, the
 * permission value as a long, and whether the entry is inherited. The parameterless constructor
 * leaves all values at their defaults.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class PermissionModel
    {
        public PermissionModel()
        {

        }

        public PermissionModel(PermissionInfo info)
        {
            this.memberId = info.MemberId;
            this.memberName = info.MemberName;
            this.memberType = info.MemberType;
            this.value = info.Value;
            this.objectType = info.ObjectType;
            this.isInherit = info.IsInherit;
        }
        public string memberId { get; set; }

        public string memberName { get; set; }

        public MemberType memberType { get; set; }

        public PermissionType objectType { get; set; }

        public long value { get; set; }

        public bool isInherit { get; set; }
    }
}
