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

        /// <summary>
        /// The first count of those SearchByName finds.
        /// </summary>
        public IList<GroupInfo> SearchByName(string name, int count)
        {
            return SearchByName(name).Take(count).ToList();
        }

        /// <summary>
        /// The groups the token's user made.
        /// </summary>
        public IList<GroupInfo> GetAllPersonalGroups(string token)
        {
            string userId = OrgServiceMgr.AuthenticationService.AuthenticateToken(token).ID;
            return OrgServiceMgr.DataProviderManager.GroupDataProvider.Query(g => g.CreatorId == userId).OrderBy(g => g.Name).Select(Map).ToList();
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
            AddMember(groupId, userId, MemberType.User);
        }

        public void RemoveUserFromGroup(string groupId, string userId)
        {
            RemoveMember(groupId, userId, MemberType.User);
        }

        public List<string> GetUserIdsInGroup(string groupId)
        {
            return OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.GroupId == groupId).Where(m => m.MemberType <= (int)MemberType.User).Select(m => m.UserId).ToList();
        }

        /// <summary>
        /// Changes the group's name, code and remark; the code may not be another group's.
        /// </summary>
        public void ChangeGroupInfo(string operatorId, GroupChangeInfo info)
        {
            GroupInfo other = string.IsNullOrEmpty(info.Code) ? null : GetGroupByCode(info.Code);
            if (other != null && other.ID != info.ID)
            {
                throw new OrganizationException("ex_codeRepeat", "The code is already used.");
            }
            ChangeInfo(info.ID, info.Name, info.Remark);
            GroupModel model = GetModel(info.ID);
            model.Code = info.Code;
            OrgServiceMgr.DataProviderManager.GroupDataProvider.Update(model);
        }

        public void DeleteGroupById(string operatorId, string groupId)
        {
            Delete(groupId);
        }

        /// <summary>
        /// Puts the users, departments and positions into their groups, and the groups under them as child groups.
        /// </summary>
        public void AddMemberToGroup(string operatorId, List<GroupMemberInfo> members)
        {
            foreach (GroupMemberInfo member in members)
            {
                GetChangeableModel(member.GroupId);
                if (member.MemberType == MemberType.Group)
                {
                    Move(member.MemberId, member.GroupId);
                }
                else
                {
                    AddMember(member.GroupId, member.MemberId, member.MemberType);
                }
            }
        }

        /// <summary>
        /// Takes the members out of their groups; a child group becomes a top group.
        /// </summary>
        public void RemoveMemberFromGroup(string operatorId, List<GroupMemberInfo> members)
        {
            foreach (GroupMemberInfo member in members)
            {
                if (member.MemberType == MemberType.Group)
                {
                    if (GetModel(member.MemberId).ParentId == member.GroupId)
                    {
                        Move(member.MemberId, null);
                    }
                }
                else
                {
                    RemoveMember(member.GroupId, member.MemberId, member.MemberType);
                }
            }
        }

        /// <summary>
        /// The members of the group of one kind (0 for all) whose name holds the text.
        /// </summary>
        public IList<GroupMemberInfo> SearchGroupMember(GroupMemberSearchInfo searchInfo)
        {
            return GetMembers(searchInfo.GroupId)
                .Where(m => searchInfo.MemberType == 0 || (int)m.MemberType == searchInfo.MemberType)
                .Where(m => string.IsNullOrEmpty(searchInfo.MemberName) || (m.MemberName ?? string.Empty).Contains(searchInfo.MemberName))
                .ToList();
        }

        /// <summary>
        /// One page (from 1) of the users of the group (contacts are kept in no group) whose name holds the text.
        /// </summary>
        public PageResult<IList<GroupMemberInfo>> GetGroupMembersOfUserAndContact(string token, string groupId, string name, bool descending, int pageSize, int pageNum)
        {
            OrgServiceMgr.AuthenticationService.AuthenticateToken(token);
            IList<GroupMemberInfo> users = SearchGroupMember(new GroupMemberSearchInfo { GroupId = groupId, MemberType = (int)MemberType.User, MemberName = name });
            List<GroupMemberInfo> ordered = (descending ? users.OrderByDescending(m => m.MemberName) : users.OrderBy(m => m.MemberName)).ToList();
            return new PageResult<IList<GroupMemberInfo>>
            {
                Info = ordered.Skip(Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize).ToList(),
                Total = ordered.Count,
                PageSize = pageSize,
                PageCount = pageSize > 0 ? (ordered.Count + pageSize - 1) / pageSize : 0
            };
        }

        /// <summary>
        /// The users, departments and positions in the group, and its child groups.
        /// </summary>
        private List<GroupMemberInfo> GetMembers(string groupId)
        {
            var members = new List<GroupMemberInfo>();
            foreach (GroupMemberModel row in OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.GroupId == groupId))
            {
                var member = new GroupMemberInfo { GroupId = groupId, MemberId = row.UserId, MemberType = row.MemberType == 0 ? MemberType.User : (MemberType)row.MemberType };
                if (member.MemberType == MemberType.User)
                {
                    UserInfo user = OrgServiceMgr.UserService.GetUserById(row.UserId);
                    member.MemberName = user?.Name;
                    member.MemberAccount = user?.Account;
                }
                else
                {
                    member.MemberName = member.MemberType == MemberType.Department ? OrgServiceMgr.DepartmentService.GetDepartmentById(row.UserId)?.Name : OrgServiceMgr.PositionService.GetPositionById(row.UserId)?.Name;
                }
                members.Add(member);
            }
            members.AddRange(GetChildGroups(groupId).Select(g => new GroupMemberInfo { GroupId = groupId, MemberId = g.ID, MemberType = MemberType.Group, MemberName = g.Name }));
            return members;
        }

        private void AddMember(string groupId, string memberId, MemberType memberType)
        {
            if (OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.QueryCount(m => m.GroupId == groupId && m.UserId == memberId) == 0)
            {
                OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Insert(new GroupMemberModel { GroupId = groupId, UserId = memberId, MemberType = (int)memberType });
            }
        }

        private void RemoveMember(string groupId, string memberId, MemberType memberType)
        {
            foreach (GroupMemberModel member in OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Query(m => m.GroupId == groupId && m.UserId == memberId))
            {
                OrgServiceMgr.DataProviderManager.GroupMemberDataProvider.Delete(member);
            }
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

        internal GroupInfo Map(GroupModel model)
        {
            if (model == null)
            {
                return null;
            }
            UserModel creator = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == model.CreatorId);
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
                CreatorName = creator == null ? null : creator.Name,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
        }

        public IList<GroupImportInfo> ImportGroups(string operatorId, IList<GroupImportInfo> groups)
        {
            foreach (GroupImportInfo row in groups)
            {
                try
                {
                    Create(operatorId, new GroupCreateInfo { Name = row.GroupName, Code = row.GroupCode, Remark = row.Remark });
                    row.Result = ImportExportResult.Succeed;
                }
                catch (OrganizationException ex)
                {
                    row.Result = ImportExportResult.Failed;
                    row.Message = ex.Message;
                }
            }
            return groups;
        }
    }
}
