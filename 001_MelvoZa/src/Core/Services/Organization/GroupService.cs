using System;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The groups of users (tables GroupModel and GroupMemberModel).
    /// </summary>
    public class GroupService : EDoc2ServiceBase, IGroupService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public GroupService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public GroupInfo GetGroupByCode(string code)
        {
            return Map(OrgServiceMgr.DataProviderManager.GroupDataProvider.SelectFirstOrDefault(g => g.Code == code));
        }

        public GroupInfo Create(string operatorId, GroupCreateInfo info)
        {
            return CreateGroup(Guid.NewGuid().ToString("N"), operatorId, info);
        }

        /// <summary>
        /// Writes the group with the given id.
        /// </summary>
        internal GroupInfo CreateGroup(string groupId, string operatorId, GroupCreateInfo info)
        {
            var model = new GroupModel
            {
                ID = groupId,
                Code = info.Code,
                Name = info.Name,
                Remark = info.Remark,
                GroupType = (int)info.GroupType,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.GroupDataProvider.Insert(model);
            return Map(model);
        }

        public void AddUserToGroup(string operatorId, string groupId, string userId)
        {
            if (OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.QueryCount(m => m.GroupId == groupId && m.UserId == userId) == 0)
            {
                OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Insert(new GroupMemberModel { GroupId = groupId, UserId = userId });
            }
        }

        internal static GroupInfo Map(GroupModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new GroupInfo
            {
                ID = model.ID,
                IdentityId = model.IdentityId,
                Code = model.Code,
                Name = model.Name,
                Remark = model.Remark,
                GroupType = (GroupType)model.GroupType,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
        }
    }
}
