using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The groups of users (tables GroupModel and GroupMemberModel); a group's child groups name it as their
    /// parent. The groups the program made (system administrators, Everyone) can't be changed or deleted.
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

        public GroupInfo GetGroupById(string groupId)
        {
            return Map(OrgServiceMgr.DataProviderManager.GroupDataProvider.SelectFirstOrDefault(g => g.ID == groupId));
        }

        public GroupInfo GetGroupByIdentityId(int identityId)
        {
            return Map(OrgServiceMgr.DataProviderManager.GroupDataProvider.SelectByPrimaryKeys(identityId));
        }

        public IList<GroupInfo> GetGroups()
        {
            return OrgServiceMgr.DataProviderManager.GroupDataProvider.Select().OrderBy(g => g.Name).Select(Map).ToList();
        }

        public IList<GroupInfo> SearchByName(string name)
        {
            return OrgServiceMgr.DataProviderManager.GroupDataProvider.Query(g => g.Name.Contains(name)).Select(Map).ToList();
        }

        public List<GroupInfo> GetChildGroups(string groupId)
        {
            return OrgServiceMgr.DataProviderManager.GroupDataProvider.Query(g => g.ParentId == groupId).OrderBy(g => g.Name).Select(Map).ToList();
        }

        /// <summary>
        /// Makes the group; its code, when it has one, may not be another group's, and its name may not be empty.
        /// </summary>
        public GroupInfo Create(string operatorId, GroupCreateInfo info)
        {
            if (string.IsNullOrWhiteSpace(info.Name))
            {
                throw new OrganizationException("ex_nameEmpty", "The name is empty.");
            }
            if (!string.IsNullOrEmpty(info.Code) && GetGroupByCode(info.Code) != null)
            {
                throw new OrganizationException("ex_codeRepeat", "The code is already used.");
            }
            if (!string.IsNullOrEmpty(info.ParentId))
            {
                GetModel(info.ParentId);
            }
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
                ParentId = info.ParentId,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.GroupDataProvider.Insert(model);
            return Map(model);
        }

        public void ChangeInfo(string groupId, string name, string remark)
        {
            GroupModel model = GetChangeableModel(groupId);
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new OrganizationException("ex_nameEmpty", "The name is empty.");
            }
            model.Name = name;
            model.Remark = remark;
            OrgServiceMgr.DataProviderManager.GroupDataProvider.Update(model);
        }

        /// <summary>
        /// Makes the group a member of another group; not of itself or of a group inside it.
        /// </summary>
        public void Move(string groupId, string newParentId)
        {
            GroupModel model = GetModel(groupId);
            for (string parentId = newParentId; !string.IsNullOrEmpty(parentId); parentId = GetModel(parentId).ParentId)
            {
                if (parentId == groupId)
                {
                    throw new OrganizationException("ex_groupMoveInvalid", "The group can't be moved there.");
                }
            }
            model.ParentId = newParentId;
            OrgServiceMgr.DataProviderManager.GroupDataProvider.Update(model);
        }

        public void Delete(string groupId)
        {
            GroupModel model = GetChangeableModel(groupId);
            var providers = OrgServiceMgr.DataProviderManager;
            foreach (GroupMemberModel member in providers.GroupMemberDataProvider.Query(m => m.GroupId == groupId))
            {
                providers.GroupMemberDataProvider.Delete(member);
            }
            foreach (GroupModel child in providers.GroupDataProvider.Query(g => g.ParentId == groupId))
            {
                child.ParentId = null;
                providers.GroupDataProvider.Update(child);
            }
            providers.GroupDataProvider.Delete(model);
        }

        public void AddUserToGroup(string operatorId, string groupId, string userId)
        {
            if (OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.QueryCount(m => m.GroupId == groupId && m.UserId == userId) == 0)
            {
                OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Insert(new GroupMemberModel { GroupId = groupId, UserId = userId });
            }
        }

        public void RemoveUserFromGroup(string groupId, string userId)
        {
            foreach (GroupMemberModel member in OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.GroupId == groupId && m.UserId == userId))
            {
                OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Delete(member);
            }
        }

        public List<string> GetUserIdsInGroup(string groupId)
        {
            return OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.GroupId == groupId).Select(m => m.UserId).ToList();
        }

        private GroupModel GetModel(string groupId)
        {
            GroupModel model = OrgServiceMgr.DataProviderManager.GroupDataProvider.SelectFirstOrDefault(g => g.ID == groupId);
            if (model == null)
            {
                throw new OrganizationException("ex_groupNotFound", "The group does not exist.");
            }
            return model;
        }

        private GroupModel GetChangeableModel(string groupId)
        {
            GroupModel model = GetModel(groupId);
            if (model.CreatorId == OrganizationInitializer.SystemUserId)
            {
                throw new OrganizationException("ex_systemGroup", "A group the system made can't be changed or deleted.");
            }
            return model;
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
                ParentId = model.ParentId,
                IsSystem = model.CreatorId == OrganizationInitializer.SystemUserId,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
        }
    }
}
