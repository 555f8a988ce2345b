using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The groups of users. A group holds users and other groups (its child groups).
    /// </summary>
    public interface IGroupService
    {
        GroupInfo GetGroupByCode(string code);

        GroupInfo GetGroupById(string groupId);

        GroupInfo GetGroupByIdentityId(int identityId);

        /// <summary>
        /// All the groups, by name.
        /// </summary>
        IList<GroupInfo> GetGroups();

        /// <summary>
        /// The groups whose name holds the text.
        /// </summary>
        IList<GroupInfo> SearchByName(string name);

        IList<GroupInfo> SearchByName(string name, int count);

        /// <summary>
        /// The groups that are members of the group.
        /// </summary>
        List<GroupInfo> GetChildGroups(string groupId);

        IList<GroupInfo> GetAllPersonalGroups(string token);

        GroupInfo Create(string operatorId, GroupCreateInfo info);

        void ChangeInfo(string groupId, string name, string remark);

        /// <summary>
        /// Makes the group a member of another group, or a top group when newParentId is empty.
        /// </summary>
        void Move(string groupId, string newParentId);

        /// <summary>
        /// Deletes the group and its memberships; the groups in it become top groups.
        /// </summary>
        void Delete(string groupId);

        void AddUserToGroup(string operatorId, string groupId, string userId);

        void RemoveUserFromGroup(string groupId, string userId);

        /// <summary>
        /// The ids of the users in the group (not those of its child groups).
        /// </summary>
        List<string> GetUserIdsInGroup(string groupId);

        void ChangeGroupInfo(string operatorId, GroupChangeInfo info);

        void DeleteGroupById(string operatorId, string groupId);

        void AddMemberToGroup(string operatorId, List<GroupMemberInfo> members);

        void RemoveMemberFromGroup(string operatorId, List<GroupMemberInfo> members);

        IList<GroupMemberInfo> SearchGroupMember(GroupMemberSearchInfo searchInfo);

        PageResult<IList<GroupMemberInfo>> GetGroupMembersOfUserAndContact(string token, string groupId, string name, bool descending, int pageSize, int pageNum);

        /// <summary>
        /// Makes the groups of the sheet, each row on its own; a code already used is refused.
        /// </summary>
        IList<GroupImportInfo> ImportGroups(string operatorId, IList<GroupImportInfo> groups);
    }
}
