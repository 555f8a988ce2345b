using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The groups of users.
    /// </summary>
    public interface IGroupService
    {
        GroupInfo GetGroupByCode(string code);

        GroupInfo Create(string operatorId, GroupCreateInfo info);

        void AddUserToGroup(string operatorId, string groupId, string userId);
    }
}
