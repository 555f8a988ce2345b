using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The organisation by the numbers of its departments, positions, users and groups (see OrgnizationManagement).
    /// </summary>
    public partial interface IOrgnizationManagement
    {
        int GetTopDepartmentInfo(string token, out DepartmentInfo departmentInfo);

        int GetDepartmentByIdentityId(int departmentId, out DepartmentInfo departmentInfo);

        int GetDepartmentByCode(string token, string code, ref int departmentId);

        int GetDepartmentEntityByCode(string token, string code, ref DepartmentInfo departmentInfo);

        int GetDeptUserPermission(int departmentId, out List<IEDoc2DepartmentPermission> permissions);

        int GetChildDepartments(int departmentId, string token, out List<DepartmentInfo> departments);

        int CreateDepartment(string token, int parentDepartmentId, string name, string code, int level, string remark, out int departmentId, out int outValue);

        int ChangeDepartment(string token, int departmentId, string name, string code, string remark, int sort);

        int ChangeDepartmentAndParentDept(string token, int parentDepartmentId, int departmentId, string name, string code, int level, string remark, int sort);

        int ChangeParentDepartment(string token, int departmentId, int newParentDepartmentId);

        int DeleteDepartment(string token, int departmentId);

        int GetChildUsersInDepartment(int departmentId, bool recursive, out List<UserInfo> users);

        int GetPagedUsersInDepartment(string token, int departmentId, string loginName, string realName, int userState, bool recursive, int pageNum, bool isNormal, out int pageSize, out int totalCount, out List<UserInfo> users);

        int GetTopPositionInfo(string token, out PositionInfo positionInfo);

        int GetPositionByIdentityId(int positionId, out PositionInfo positionInfo);

        int GetChildPositions(int positionId, string token, out List<PositionInfo> positions);

        int CreatePosition(string token, int parentPositionId, string name, int level, string remark, out int positionId);

        int ChangePosition(string token, int positionId, string name, int level, string remark, int newParentId);

        int ChangeParentPosition(string token, int positionId, int newParentId);

        int DeletePosition(string token, int positionId);

        int AddUsersIntoPosition(string token, int positionId, List<int> userIds);

        int RemoveUsersFromPosition(string token, int positionId, List<int> userIds);

        int GetChildUsersInPosition(int positionId, out List<UserInfo> users);

        int GetPagedUserinfoInPosition(string token, int positionId, int pageNum, out int pageSize, out int totalCount, out List<UserInfo> users, bool hideAdmin);

        int GetPosUserPermission(int positionId, out List<IEDoc2PositionPermission> permissions);

        int GetPositionsOfUser(string token, int userId, out List<PositionInfo> positions);

        int GetUserByIdentityId(int userId, out UserInfo userInfo);

        int GetUserOrganizationInfo(int userId, out UserOrganizationInfo info);

        string GenerateAttachedToken(string token);

        byte[] GetUserFace(string token, int userId, out string extension);

        int ChangeUserFace(string token, int userId, byte[] image, string extension);

        void SetAvatar(string operatorId, string userId, byte[] image, string extension);

        int CreateUser(string token, int departmentId, string loginName, string password, string realName, string userCode, DateTime expiredTime, string email, int gender, DateTime birthday, string telephone, string mobile, string secuQuestion, string secuAnswer, long maxFolderSize, out int userId);

        int AdminChangeUserInfo(string token, int userId, string realName, string userCode, DateTime expiredTime, string email, int gender, DateTime birthday, string telephone, string mobile, int sortOrder, long maxFolderSize);

        int ChangeUserInfo(string token, int userId, string name, string email, int gender, DateTime birthday, string telephone, string mobile, string face, int sortOrder);

        int ResetUserPassword(string token, int userId);

        int ChangeDepartmentOfUser(string token, int userId, int departmentId);

        int ChangeUserState(string token, int userId, int state);

        int SearchUserListPaged(string token, int pageNum, int pageSize, OrgWhereInfo whereInfo, out PageResult<IList<UserInfo>> pageResult);

        int NewSearchUserByName(string token, int departmentId, string name, int pageNum, int pageSize, out int outPageSize, out int pageCount, out int totalCount, out IList<UserInfo> users);

        int GetAllUser(string token, int pageNum, int pageSize, out int outPageSize, out int pageCount, out int totalCount, out List<UserInfo> users);

        string GetMemberName(int memberType, int memberId, bool fromCache);

        int CreateUserGroup(string token, int groupType, int parentGroupId, string name, string remark, out int groupId);

        int GetUserGroupById(string token, int groupId, out GroupInfo group);

        int ChangeUserGroup(string token, int groupId, string name, string remark, int parentGroupId);

        int ChangeParentUserGroup(string token, int groupId, int newParentGroupId);

        int DeleteUserGroup(string token, int groupId);

        int AddUsersIntoUserGroup(string token, int groupId, List<int> userIds, List<int> childGroupIds);

        int RemoveUsersFromUserGroup(string token, int groupId, List<int> userIds, List<int> childGroupIds);

        int GetChildUsersInUserGroup(int groupId, out List<UserInfo> users);

        int GetChildUserGroups(string token, int groupId, out List<GroupInfo> groups);

        int GetPermissionByGroupIdAndUserId(int groupId, int userId, int permission);

        int GetUserGroupsOfUser(int userId, out List<GroupInfo> groups);

        int GetPagedUserinfoInUserGroupinfo(string token, int groupId, int pageNum, out int pageSize, out int totalCount, out List<UserInfo> users, out List<GroupInfo> childGroups);

        int GetOnlineUsers(out IList<OnlineUserInfo> onlineUsers);

        int FindActUsersAggereate(DateTime begin, DateTime end, AggereateType type, out IList<SamplingInfo> samplingInfos);
    }
}
