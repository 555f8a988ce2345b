using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Log;

namespace MelvoZa.Services
{
    /// <summary>
    /// The organisation as the website handlers change and read it: departments, positions, users and groups
    /// by their numbers (IdentityId), through the organisation services. The changes need a signed-in token.
    /// Each method returns 0, or: 4 when the token is not signed in, 203 when a user, 301 when a department,
    /// 302 when a position and 501 when a group does not exist, 1 when the organisation refuses the change.
    /// </summary>
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The number of users a page of the user lists holds.
        /// </summary>
        public const int UserPageSize = 20;

        private static OrganizationServiceManager Org
        {
            get { return OrganizationServiceManager.GetInstance(); }
        }

        #region Departments

        public int GetTopDepartmentInfo(string token, out DepartmentInfo departmentInfo)
        {
            departmentInfo = Org.DepartmentService.GetTopDepartment();
            return (int)EDocErrorCode.Success;
        }

        public int GetDepartmentByIdentityId(int departmentId, out DepartmentInfo departmentInfo)
        {
            departmentInfo = Org.DepartmentService.GetDepartmentByIdentityId(departmentId);
            return departmentInfo == null ? DepartmentNotFound : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sets departmentId to the number of the department with the code; leaves it when there is none.
        /// </summary>
        public int GetDepartmentByCode(string token, string code, ref int departmentId)
        {
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByCode(code);
            if (department == null)
            {
                return DepartmentNotFound;
            }
            departmentId = department.IdentityId;
            return (int)EDocErrorCode.Success;
        }

        public int GetDepartmentEntityByCode(string token, string code, ref DepartmentInfo departmentInfo)
        {
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByCode(code);
            if (department == null)
            {
                return DepartmentNotFound;
            }
            departmentInfo = department;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The users' permissions on the department in the organisation (PermissionType.DepartmentOrganization).
        /// </summary>
        public int GetDeptUserPermission(int departmentId, out List<IEDoc2DepartmentPermission> permissions)
        {
            permissions = null;
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByIdentityId(departmentId);
            if (department == null)
            {
                return DepartmentNotFound;
            }
            permissions = Org.PermissionService.GetDepartmentPermissionInfos(department.ID, PermissionType.DepartmentOrganization)
                .Where(p => p.MemberType == MemberType.User)
                .Select(p => new { User = Org.UserService.GetUserById(p.MemberId), p.Value })
                .Where(p => p.User != null)
                .Select(p => (IEDoc2DepartmentPermission)new DepartmentPermission { UserId = p.User.IdentityId, Permission = (int)p.Value })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        private class DepartmentPermission : IEDoc2DepartmentPermission
        {
            public int UserId { get; set; }

            public int Permission { get; set; }
        }

        public int GetChildDepartments(int departmentId, string token, out List<DepartmentInfo> departments)
        {
            departments = null;
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByIdentityId(departmentId);
            if (department == null)
            {
                return DepartmentNotFound;
            }
            departments = Org.DepartmentService.GetChildDepartments(department.ID);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Makes the department under the parent; outValue is the number of its manager position (none is made
        /// here, so 0).
        /// </summary>
        public int CreateDepartment(string token, int parentDepartmentId, string name, string code, int level, string remark, out int departmentId, out int outValue)
        {
            int id = 0;
            outValue = 0;
            int result = Change(token, user =>
            {
                DepartmentInfo parent = GetDepartment(parentDepartmentId);
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new OrganizationException("ex_nameEmpty", "The name is empty.");
                }
                id = Org.DepartmentService.Create(user.ID, parent.ID, new DepartmentCreateInfo { Name = name, Code = code, Remark = remark }).IdentityId;
            });
            departmentId = id;
            return result;
        }

        public int ChangeDepartment(string token, int departmentId, string name, string code, string remark, int sort)
        {
            return Change(token, user => Org.DepartmentService.ChangeInfo(GetDepartment(departmentId).ID, name, code, remark, sort));
        }

        /// <summary>
        /// Changes the department and moves it when the parent is another one.
        /// </summary>
        public int ChangeDepartmentAndParentDept(string token, int parentDepartmentId, int departmentId, string name, string code, int level, string remark, int sort)
        {
            return Change(token, user =>
            {
                DepartmentInfo department = GetDepartment(departmentId);
                Org.DepartmentService.ChangeInfo(department.ID, name, code, remark, sort);
                if (department.ParentIdentityId != parentDepartmentId)
                {
                    Org.DepartmentService.Move(department.ID, GetDepartment(parentDepartmentId).ID);
                }
            });
        }

        public int ChangeParentDepartment(string token, int departmentId, int newParentDepartmentId)
        {
            return Change(token, user => Org.DepartmentService.Move(GetDepartment(departmentId).ID, GetDepartment(newParentDepartmentId).ID));
        }

        public int DeleteDepartment(string token, int departmentId)
        {
            return Change(token, user => Org.DepartmentService.Delete(GetDepartment(departmentId).ID));
        }

        public int GetChildUsersInDepartment(int departmentId, bool recursive, out List<UserInfo> users)
        {
            users = null;
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByIdentityId(departmentId);
            if (department == null)
            {
                return DepartmentNotFound;
            }
            users = Org.UserService.GetUsersInDepartment(department.ID, recursive).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One page of the users of the department whose account and name hold the texts given; userState 1
        /// takes the users that may sign in, 2 the locked ones, another number all (isNormal: only those that
        /// may sign in).
        /// </summary>
        public int GetPagedUsersInDepartment(string token, int departmentId, string loginName, string realName, int userState, bool recursive, int pageNum, bool isNormal, out int pageSize, out int totalCount, out List<UserInfo> users)
        {
            pageSize = UserPageSize;
            totalCount = 0;
            users = null;
            DepartmentInfo department = Org.DepartmentService.GetDepartmentByIdentityId(departmentId);
            if (department == null)
            {
                return DepartmentNotFound;
            }
            UserStatus? status = isNormal || userState == 1 ? UserStatus.Normal : userState == 2 ? UserStatus.Lock : (UserStatus?)null;
            IEnumerable<UserInfo> found = Org.UserService.GetUserInfos(new OrgQueryInfo { OrgId = department.ID, OrgType = OrganizationType.Department, IsChild = recursive, Status = status }, 1, int.MaxValue).Info;
            found = found.Where(u => Holds(u.Account, loginName) && Holds(u.Name, realName)).ToList();
            totalCount = found.Count();
            users = found.Skip(Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        #endregion

        #region Positions

        public int GetTopPositionInfo(string token, out PositionInfo positionInfo)
        {
            positionInfo = Org.PositionService.GetTopPosition();
            return (int)EDocErrorCode.Success;
        }

        public int GetPositionByIdentityId(int positionId, out PositionInfo positionInfo)
        {
            positionInfo = Org.PositionService.GetPositionByIdentityId(positionId);
            return positionInfo == null ? PositionNotFound : (int)EDocErrorCode.Success;
        }

        public int GetChildPositions(int positionId, string token, out List<PositionInfo> positions)
        {
            positions = null;
            PositionInfo position = Org.PositionService.GetPositionByIdentityId(positionId);
            if (position == null)
            {
                return PositionNotFound;
            }
            positions = Org.PositionService.GetChildPositions(position.ID);
            return (int)EDocErrorCode.Success;
        }

        public int CreatePosition(string token, int parentPositionId, string name, int level, string remark, out int positionId)
        {
            int id = 0;
            int result = Change(token, user =>
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new OrganizationException("ex_nameEmpty", "The name is empty.");
                }
                id = Org.PositionService.Create(user.ID, new PositionCreateInfo { ParentId = GetPosition(parentPositionId).ID, Name = name, LevelId = level, Remark = remark }).IdentityId;
            });
            positionId = id;
            return result;
        }

        /// <summary>
        /// Changes the position and moves it when the parent is another one.
        /// </summary>
        public int ChangePosition(string token, int positionId, string name, int level, string remark, int newParentId)
        {
            return Change(token, user =>
            {
                PositionInfo position = GetPosition(positionId);
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new OrganizationException("ex_nameEmpty", "The name is empty.");
                }
                Org.PositionService.ChangeInfo(position.ID, name, position.Code, remark, level);
                if (position.ParentIdentityId != newParentId)
                {
                    Org.PositionService.Move(position.ID, GetPosition(newParentId).ID);
                }
            });
        }

        public int ChangeParentPosition(string token, int positionId, int newParentId)
        {
            return Change(token, user => Org.PositionService.Move(GetPosition(positionId).ID, GetPosition(newParentId).ID));
        }

        public int DeletePosition(string token, int positionId)
        {
            return Change(token, user => Org.PositionService.Delete(GetPosition(positionId).ID));
        }

        public int AddUsersIntoPosition(string token, int positionId, List<int> userIds)
        {
            return Change(token, user => Org.PositionService.AddUsersToPosition(GetPosition(positionId).ID, userIds.Select(id => GetUser(id).ID).ToList()));
        }

        public int RemoveUsersFromPosition(string token, int positionId, List<int> userIds)
        {
            return Change(token, user =>
            {
                string id = GetPosition(positionId).ID;
                foreach (int userId in userIds)
                {
                    Org.PositionService.RemoveUserFromPosition(id, GetUser(userId).ID);
                }
            });
        }

        public int GetChildUsersInPosition(int positionId, out List<UserInfo> users)
        {
            int totalCount, pageSize;
            return GetUsersOf(OrganizationType.Position, positionId, 1, int.MaxValue, out pageSize, out totalCount, out users);
        }

        public int GetPagedUserinfoInPosition(string token, int positionId, int pageNum, out int pageSize, out int totalCount, out List<UserInfo> users, bool hideAdmin)
        {
            return GetUsersOf(OrganizationType.Position, positionId, pageNum, UserPageSize, out pageSize, out totalCount, out users, hideAdmin);
        }

        /// <summary>
        /// The users' permissions on the position as they are kept; positions keep none (PermissionType has no
        /// kind for them), so an empty list for a position that exists.
        /// </summary>
        public int GetPosUserPermission(int positionId, out List<IEDoc2PositionPermission> permissions)
        {
            permissions = null;
            if (Org.PositionService.GetPositionByIdentityId(positionId) == null)
            {
                return PositionNotFound;
            }
            permissions = new List<IEDoc2PositionPermission>();
            return (int)EDocErrorCode.Success;
        }

        public int GetPositionsOfUser(string token, int userId, out List<PositionInfo> positions)
        {
            positions = null;
            UserInfo user = Org.UserService.GetUserByIdentityId(userId);
            if (user == null)
            {
                return UserNotFound;
            }
            positions = Org.PositionService.GetPositionsOfUser(user.ID);
            return (int)EDocErrorCode.Success;
        }

        #endregion

        #region Users

        public int GetUserByIdentityId(int userId, out UserInfo userInfo)
        {
            userInfo = Org.UserService.GetUserByIdentityId(userId);
            return userInfo == null ? UserNotFound : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The user's main department, its positions and its groups.
        /// </summary>
        public int GetUserOrganizationInfo(int userId, out UserOrganizationInfo info)
        {
            info = null;
            UserInfo user = Org.UserService.GetUserByIdentityId(userId);
            if (user == null)
            {
                return UserNotFound;
            }
            info = new UserOrganizationInfo
            {
                Department = Org.DepartmentService.GetDepartmentById(user.MainDepartmentId),
                Positions = Org.PositionService.GetPositionsOfUser(user.ID),
                Groups = Org.UserService.GetGroupList(user.ID).ToList()
            };
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A new token of the user the token stands for, signed in beside it; null when the token is not
        /// signed in.
        /// </summary>
        public string GenerateAttachedToken(string token)
        {
            UserInfo user = Org.AuthenticationService.GetAuthenticatedUser(token);
            if (user == null)
            {
                return null;
            }
            return Org.AuthenticationService.SignIn(new AuthenticationInfo { Account = user.Account }, new AuthenticationClientInfo { ClientType = AuthenticationClientType.Server });
        }

        /// <summary>
        /// The user's picture and its extension; null, with the extension of the default picture (noavatar.gif),
        /// when the user has none.
        /// </summary>
        public byte[] GetUserFace(string token, int userId, out string extension)
        {
            extension = ".gif";
            UserInfo user = Org.UserService.GetUserByIdentityId(userId);
            UserFaceModel face = user == null ? null : _instance.DataProviderManager.UserFaceDataProvider.SelectByPrimaryKeys(user.ID);
            if (face == null)
            {
                return null;
            }
            extension = face.Extension;
            return Convert.FromBase64String(face.Data);
        }

        public int ChangeUserFace(string token, int userId, byte[] image, string extension)
        {
            return Change(token, user => SetAvatar(user.ID, GetUser(userId).ID, image, extension));
        }

        /// <summary>
        /// Sets the picture of the user (by ID), as the operator (by ID).
        /// </summary>
        public void SetAvatar(string operatorId, string userId, byte[] image, string extension)
        {
            Org.UserService.SetAvatar(operatorId, userId, image, extension);
        }

        /// <summary>
        /// Makes the user in the department; a date of DateTime.MinValue is none, and an empty password takes
        /// the password strategy's default password.
        /// </summary>
        public int CreateUser(string token, int departmentId, string loginName, string password, string realName, string userCode, DateTime expiredTime, string email, int gender, DateTime birthday, string telephone, string mobile, string secuQuestion, string secuAnswer, long maxFolderSize, out int userId)
        {
            int id = 0;
            int result = Change(token, user =>
            {
                id = Org.UserService.Create(user.ID, new UserCreateInfo
                {
                    MainDid = GetDepartment(departmentId).ID,
                    Account = loginName,
                    Password = password,
                    Name = realName,
                    Code = userCode,
                    ExpirationDate = DateOrNull(expiredTime),
                    Email = email,
                    Gender = (Gender)gender,
                    Birthday = DateOrNull(birthday),
                    Telephone = telephone,
                    Mobile = mobile,
                    MaxFolderSzie = maxFolderSize
                }).IdentityId;
            });
            userId = id;
            return result;
        }

        public int AdminChangeUserInfo(string token, int userId, string realName, string userCode, DateTime expiredTime, string email, int gender, DateTime birthday, string telephone, string mobile, int sortOrder, long maxFolderSize)
        {
            return Change(token, user =>
            {
                var info = new UserChangeInfo(GetUser(userId))
                {
                    Name = realName,
                    Code = userCode,
                    ExpirationDate = DateOrNull(expiredTime),
                    Email = email,
                    Gender = (Gender)gender,
                    Birthday = DateOrNull(birthday),
                    Telephone = telephone,
                    Mobile = mobile,
                    Sort = sortOrder,
                    MaxFolderSzie = maxFolderSize
                };
                Org.UserService.ChangeInfo(user.ID, info);
            });
        }

        /// <summary>
        /// Changes what a user may change of itself, and its order; face is not kept here (ChangeUserFace).
        /// </summary>
        public int ChangeUserInfo(string token, int userId, string name, string email, int gender, DateTime birthday, string telephone, string mobile, string face, int sortOrder)
        {
            return Change(token, user =>
            {
                var info = new UserChangeInfo(GetUser(userId))
                {
                    Name = name,
                    Email = email,
                    Gender = (Gender)gender,
                    Birthday = DateOrNull(birthday),
                    Telephone = telephone,
                    Mobile = mobile,
                    Sort = sortOrder
                };
                Org.UserService.ChangeInfo(user.ID, info);
            });
        }

        public int ResetUserPassword(string token, int userId)
        {
            return Change(token, user => Org.UserService.ResetPassword(user.ID, new List<string> { GetUser(userId).ID }));
        }

        /// <summary>
        /// Makes the department the user's main department.
        /// </summary>
        public int ChangeDepartmentOfUser(string token, int userId, int departmentId)
        {
            return Change(token, user =>
            {
                var info = new UserChangeInfo(GetUser(userId)) { MainDid = GetDepartment(departmentId).ID };
                Org.UserService.ChangeInfo(user.ID, info);
            });
        }

        /// <summary>
        /// Enables (state 1) or disables (state 2) the user, the states the user lists show; a disabled user
        /// can't sign in.
        /// </summary>
        public int ChangeUserState(string token, int userId, int state)
        {
            return Change(token, user =>
            {
                var ids = new List<string> { GetUser(userId).ID };
                if (state == 1)
                {
                    Org.UserService.Unlock(user.ID, ids);
                }
                else if (state == 2)
                {
                    Org.UserService.Lock(user.ID, ids);
                }
                else
                {
                    throw new OrganizationException("ex_userStateInvalid", "The state is not one a user can be set to.");
                }
            });
        }

        public int SearchUserListPaged(string token, int pageNum, int pageSize, OrgWhereInfo whereInfo, out PageResult<IList<UserInfo>> pageResult)
        {
            pageResult = Org.UserService.GetUserInfos(whereInfo, pageNum, pageSize);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One page of the users of the department (all users for 0) whose name or account holds the name.
        /// </summary>
        public int NewSearchUserByName(string token, int departmentId, string name, int pageNum, int pageSize, out int outPageSize, out int pageCount, out int totalCount, out IList<UserInfo> users)
        {
            var where = new OrgWhereInfo { SearchContent = name, DeptIds = departmentId == 0 ? null : new[] { departmentId }, IsChild = true };
            PageResult<IList<UserInfo>> page = Org.UserService.GetUserInfos(where, pageNum, pageSize);
            outPageSize = page.PageSize;
            pageCount = page.PageCount;
            totalCount = page.Total;
            users = page.Info;
            return (int)EDocErrorCode.Success;
        }

        public int GetAllUser(string token, int pageNum, int pageSize, out int outPageSize, out int pageCount, out int totalCount, out List<UserInfo> users)
        {
            PageResult<IList<UserInfo>> page = Org.UserService.GetUserInfos(new OrgQueryInfo(), pageNum, pageSize);
            outPageSize = page.PageSize;
            pageCount = page.PageCount;
            totalCount = page.Total;
            users = page.Info.ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The name of the user, department, position or group (memberType as MemberType) with the number;
        /// null when there is none.
        /// </summary>
        public string GetMemberName(int memberType, int memberId, bool fromCache)
        {
            OrgBasicInfo member;
            switch ((MemberType)memberType)
            {
                case MemberType.User:
                    member = Org.UserService.GetUserByIdentityId(memberId);
                    break;
                case MemberType.Department:
                    member = Org.DepartmentService.GetDepartmentByIdentityId(memberId);
                    break;
                case MemberType.Position:
                    member = Org.PositionService.GetPositionByIdentityId(memberId);
                    break;
                case MemberType.Group:
                    member = Org.GroupService.GetGroupByIdentityId(memberId);
                    break;
                default:
                    member = null;
                    break;
            }
            return member == null ? null : member.Name;
        }

        #endregion

        #region Groups

        /// <summary>
        /// Makes the group under the parent group (none for 0).
        /// </summary>
        public int CreateUserGroup(string token, int groupType, int parentGroupId, string name, string remark, out int groupId)
        {
            int id = 0;
            int result = Change(token, user =>
            {
                id = Org.GroupService.Create(user.ID, new GroupCreateInfo
                {
                    Name = name,
                    Remark = remark,
                    GroupType = (GroupType)groupType,
                    ParentId = parentGroupId == 0 ? null : GetGroup(parentGroupId).ID
                }).IdentityId;
            });
            groupId = id;
            return result;
        }

        public int GetUserGroupById(string token, int groupId, out GroupInfo group)
        {
            group = Org.GroupService.GetGroupByIdentityId(groupId);
            return group == null ? GroupNotFound : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Changes the group and moves it when the parent (none for 0) is another one.
        /// </summary>
        public int ChangeUserGroup(string token, int groupId, string name, string remark, int parentGroupId)
        {
            return Change(token, user =>
            {
                GroupInfo group = GetGroup(groupId);
                Org.GroupService.ChangeInfo(group.ID, name, remark);
                string parentId = parentGroupId == 0 ? null : GetGroup(parentGroupId).ID;
                if ((parentId ?? string.Empty) != (group.ParentId ?? string.Empty))
                {
                    Org.GroupService.Move(group.ID, parentId);
                }
            });
        }

        public int ChangeParentUserGroup(string token, int groupId, int newParentGroupId)
        {
            return Change(token, user => Org.GroupService.Move(GetGroup(groupId).ID, newParentGroupId == 0 ? null : GetGroup(newParentGroupId).ID));
        }

        public int DeleteUserGroup(string token, int groupId)
        {
            return Change(token, user => Org.GroupService.Delete(GetGroup(groupId).ID));
        }

        /// <summary>
        /// Puts the users and the groups (as child groups) into the group.
        /// </summary>
        public int AddUsersIntoUserGroup(string token, int groupId, List<int> userIds, List<int> childGroupIds)
        {
            return Change(token, user =>
            {
                string id = GetGroup(groupId).ID;
                foreach (int userId in userIds)
                {
                    Org.GroupService.AddUserToGroup(user.ID, id, GetUser(userId).ID);
                }
                foreach (int childGroupId in childGroupIds)
                {
                    Org.GroupService.Move(GetGroup(childGroupId).ID, id);
                }
            });
        }

        /// <summary>
        /// Takes the users out of the group, and the child groups named (they become top groups).
        /// </summary>
        public int RemoveUsersFromUserGroup(string token, int groupId, List<int> userIds, List<int> childGroupIds)
        {
            return Change(token, user =>
            {
                string id = GetGroup(groupId).ID;
                foreach (int userId in userIds)
                {
                    Org.GroupService.RemoveUserFromGroup(id, GetUser(userId).ID);
                }
                foreach (int childGroupId in childGroupIds)
                {
                    GroupInfo child = GetGroup(childGroupId);
                    if (child.ParentId == id)
                    {
                        Org.GroupService.Move(child.ID, null);
                    }
                }
            });
        }

        public int GetChildUsersInUserGroup(int groupId, out List<UserInfo> users)
        {
            int totalCount, pageSize;
            return GetUsersOf(OrganizationType.Group, groupId, 1, int.MaxValue, out pageSize, out totalCount, out users);
        }

        public int GetChildUserGroups(string token, int groupId, out List<GroupInfo> groups)
        {
            groups = null;
            GroupInfo group = Org.GroupService.GetGroupByIdentityId(groupId);
            if (group == null)
            {
                return GroupNotFound;
            }
            groups = Org.GroupService.GetChildGroups(group.ID);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The user's permission on the group as it is kept; groups keep none (as GetUgPermByUgId of the website
        /// shows), so -1 for a group and user that exist.
        /// </summary>
        public int GetPermissionByGroupIdAndUserId(int groupId, int userId, int permission)
        {
            GetGroup(groupId);
            GetUser(userId);
            return -1;
        }

        public int GetUserGroupsOfUser(int userId, out List<GroupInfo> groups)
        {
            groups = null;
            UserInfo user = Org.UserService.GetUserByIdentityId(userId);
            if (user == null)
            {
                return UserNotFound;
            }
            groups = Org.UserService.GetGroupList(user.ID).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// One page of the users in the group, and all its child groups.
        /// </summary>
        public int GetPagedUserinfoInUserGroupinfo(string token, int groupId, int pageNum, out int pageSize, out int totalCount, out List<UserInfo> users, out List<GroupInfo> childGroups)
        {
            childGroups = null;
            int result = GetUsersOf(OrganizationType.Group, groupId, pageNum, UserPageSize, out pageSize, out totalCount, out users);
            if (result == (int)EDocErrorCode.Success)
            {
                childGroups = Org.GroupService.GetChildGroups(Org.GroupService.GetGroupByIdentityId(groupId).ID);
            }
            return result;
        }

        #endregion

        #region Signed-in users

        /// <summary>
        /// The sessions signed in now.
        /// </summary>
        public int GetOnlineUsers(out IList<OnlineUserInfo> onlineUsers)
        {
            onlineUsers = _instance.DataProviderManager.SignedInUserDataProvider.Select().Select(session =>
            {
                UserInfo user = Org.UserService.GetUserById(session.UserId);
                return new OnlineUserInfo
                {
                    Token = session.Token,
                    UserId = session.UserId,
                    NameAccount = user == null ? session.UserId : user.Name + "(" + user.Account + ")",
                    LoginType = session.ClientType,
                    LoginIP = session.ClientIP,
                    LoginTime = session.SignInTime
                };
            }).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The number of users who signed in during each period (of the type's length) from begin to end.
        /// </summary>
        public int FindActUsersAggereate(DateTime begin, DateTime end, AggereateType type, out IList<SamplingInfo> samplingInfos)
        {
            int success = (int)LogLoginResult.Success;
            DateTime last = NextPeriod(end, type);
            List<LogLoginDataEntity> signIns = _instance.DataProviderManager.LogLoginDataProvider.Query(l => l.LoginResult == success && l.LoginTime >= begin && l.LoginTime < last).ToList();
            samplingInfos = new List<SamplingInfo>();
            for (DateTime start = begin; start <= end; start = NextPeriod(start, type))
            {
                DateTime next = NextPeriod(start, type);
                samplingInfos.Add(new SamplingInfo { Time = start, Count = signIns.Where(l => l.LoginTime >= start && l.LoginTime < next).Select(l => l.UserLoginName).Distinct().Count() });
            }
            return (int)EDocErrorCode.Success;
        }

        internal static DateTime NextPeriod(DateTime start, AggereateType type)
        {
            switch (type)
            {
                case AggereateType.Week:
                    return start.AddDays(7);
                case AggereateType.Month:
                    return start.AddMonths(1);
                default:
                    return start.AddDays(1);
            }
        }

        #endregion

        private const int UserNotFound = 203;
        private const int DepartmentNotFound = 301;
        private const int PositionNotFound = 302;
        private const int GroupNotFound = 501;
        private const int NotSignedIn = 4;

        /// <summary>
        /// Runs the change as the token's user; returns the code of what went wrong.
        /// </summary>
        private int Change(string token, Action<UserInfo> change)
        {
            UserInfo user = Org.AuthenticationService.GetAuthenticatedUser(token);
            if (user == null)
            {
                return NotSignedIn;
            }
            try
            {
                change(user);
                return (int)EDocErrorCode.Success;
            }
            catch (AccountNotFoundException)
            {
                return UserNotFound;
            }
            catch (OrganizationException ex)
            {
                switch (ex.ResourceName)
                {
                    case "ex_departmentNotFound":
                        return DepartmentNotFound;
                    case "ex_positionNotFound":
                        return PositionNotFound;
                    case "ex_groupNotFound":
                        return GroupNotFound;
                    default:
                        return (int)EDocErrorCode.Unsuccessful;
                }
            }
        }

        private int GetUsersOf(OrganizationType type, int identityId, int pageNum, int size, out int pageSize, out int totalCount, out List<UserInfo> users, bool hideAdmin = false)
        {
            pageSize = size;
            totalCount = 0;
            users = null;
            OrgBasicInfo member = type == OrganizationType.Group ? (OrgBasicInfo)Org.GroupService.GetGroupByIdentityId(identityId) : Org.PositionService.GetPositionByIdentityId(identityId);
            if (member == null)
            {
                return type == OrganizationType.Group ? GroupNotFound : PositionNotFound;
            }
            PageResult<IList<UserInfo>> page = Org.UserService.GetUserInfos(new OrgQueryInfo { OrgId = member.ID, OrgType = type, HideAdmin = hideAdmin }, pageNum, size);
            totalCount = page.Total;
            users = page.Info.ToList();
            return (int)EDocErrorCode.Success;
        }

        private static DepartmentInfo GetDepartment(int identityId)
        {
            return Org.DepartmentService.GetDepartmentByIdentityId(identityId) ?? throw new OrganizationException("ex_departmentNotFound", "The department does not exist.");
        }

        private static PositionInfo GetPosition(int identityId)
        {
            return Org.PositionService.GetPositionByIdentityId(identityId) ?? throw new OrganizationException("ex_positionNotFound", "The position does not exist.");
        }

        private static GroupInfo GetGroup(int identityId)
        {
            return Org.GroupService.GetGroupByIdentityId(identityId) ?? throw new OrganizationException("ex_groupNotFound", "The group does not exist.");
        }

        private static UserInfo GetUser(int identityId)
        {
            return Org.UserService.GetUserByIdentityId(identityId) ?? throw new AccountNotFoundException();
        }

        private static DateTime? DateOrNull(DateTime date)
        {
            return date == DateTime.MinValue ? (DateTime?)null : date;
        }

        private static bool Holds(string value, string text)
        {
            return string.IsNullOrEmpty(text) || (value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
