/*
 * Flattens a GroupMemberInfo into a group member row, renaming MemberId, MemberAccount, MemberName
 * and MemberType to id, account, name and memberType. The member properties are virtual so that
 * subclasses can override them.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class GroupMemberModel
    {
        public GroupMemberModel()
        {

        }

        public GroupMemberModel(GroupMemberInfo memberInfo)
        {
            this.id = memberInfo.MemberId;
            this.account = memberInfo.MemberAccount;
            this.name = memberInfo.MemberName;
            this.memberType = memberInfo.MemberType;
            this.groupId = memberInfo.GroupId;
        }

        public string groupId { get; set; }
        public virtual string id { get; set; }
        public virtual string account { get; set; }
        public virtual string name { get; set; }
        public virtual MemberType memberType { get; set; }
    }
}
