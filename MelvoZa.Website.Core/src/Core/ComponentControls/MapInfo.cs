/*
 * Converts organization records from the service layer into web API models for the search
 * response. Each method builds a new list item by item and stamps a fixed MemberArea code that
 * ComponentClient.Search later uses to tell the kinds apart: 5 department, 0 user, 4 position, 3
 * group. Any exception during mapping is logged, and the list built so far is returned, so callers
 * get a possibly shorter list instead of an error.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;

namespace MelvoZa.Website.Core.ComponentControls
{
    public static class MapInfo
    {
        /// <summary>
        /// A null input makes ForEach throw inside the try, so the result is an empty list plus an
        /// error log entry. DeptLevel is always 0 here, while position levels come from their
        /// records.
        /// </summary>
        public static List<DepartmentInfoWebApiModel> MapDepartments(List<DepartmentInfo> departmentInfos)
        {
            List<DepartmentInfoWebApiModel> memberInfoWebApiModels = new List<DepartmentInfoWebApiModel>();
            try
            {
                departmentInfos.ForEach(x => {
                    memberInfoWebApiModels.Add(new DepartmentInfoWebApiModel()
                    {
                        Id = x.ID,
                        IdentityId = x.IdentityId,
                        MemberArea = 5, //处室
                        Name = x.Name,
                        ParentId = x.ParentId,
                        ParentIdentityId = x.ParentIdentityId,
                        ParentName = x.ParentName,
                        DeptCode = x.Code,
                        DeptLevel = 0,
                        DeptName = x.Name,
                        DeptRemark = x.Remark,
                        DeptSortOrder = x.Sort,
                        PositionId = x.ManagerPositionIdentityId,
                    });
                });
            }
            catch (Exception e)
            {
                // Items added before the failing one stay in the returned list, so a partial
                // result is indistinguishable from a short one for the caller.
                LogManager.Error("MapDepartmentsError", $"msg:{e}");
            }
            return memberInfoWebApiModels;
        }

        /// <summary>
        /// UserMobile, UserTelephone and UserSortOrder have no source value and are filled with
        /// empty text or 0. The Gender, Role and Status enums are stored as their integer values.
        /// The department fields come from the user's main department.
        /// </summary>
        public static List<UserInfoWebApiModel> MapUserInfos(List<UserInfo> userInfos)
        {
            List<UserInfoWebApiModel> userInfoWebApiModels = new List<UserInfoWebApiModel>();
            try
            {
                userInfos.ForEach(x => {
                    userInfoWebApiModels.Add(new UserInfoWebApiModel()
                    {
                        Id = x.ID,
                        IdentityId = x.IdentityId,
                        DepartmentName = x.MainDepartmentName,
                        DeptId = x.MainDepartmentIdentityId,
                        MemberArea = 0, //人员数据项
                        Name = x.Name,
                        UserCode = x.Code,
                        UserEmail = x.Email,
                        UserFolderId = x.TopPersonalFolderId,
                        UserGender = (int)x.Gender,
                        UserLoginName = x.Account,
                        UserMobile = "", //无
                        UserRealName = x.Name,
                        UserRole = (int)x.Role,
                        UserSortOrder = 0, //无
                        UserTelephone = "", //无
                        UserState = (int)x.Status
                    });
                });
            }
            catch (Exception e)
            {
                // As with departments, a failure part-way leaves earlier users in the list, and a
                // null input yields an empty list.
                LogManager.Error("MapUserInfosError", $"msg:{e}");
            }
            return userInfoWebApiModels;
        }

        /// <summary>
        /// Level is taken from LevelId, and IsPrincipalPosition is true only when PositionType is
        /// MainPosition. Id holds the record's ID while IdentityId holds the numeric identity.
        /// </summary>
        public static List<PositionInfoWebApiModel> MapPositionInfos(List<PositionInfo> positionInfos)
        {
            List<PositionInfoWebApiModel> positionInfoWebApiModels = new List<PositionInfoWebApiModel>();
            try
            {
                positionInfos.ForEach(x => {
                    positionInfoWebApiModels.Add(new PositionInfoWebApiModel()
                    {
                        DeptId = x.DepartmentIdentityId,
                        Id = x.ID,
                        IdentityId = x.IdentityId,
                        Level = x.LevelId, //职务级别
                        MemberArea = 4, //职位
                        Name = x.Name,
                        ParentId = x.ParentId,
                        ParentIdentityId = x.ParentIdentityId,
                        ParentName = x.ParentName,
                        PositionCode = x.Code,
                        PositionName = x.Name,
                        Remark = x.Remark,
                        SortOrder = x.Sort,
                        IsPrincipalPosition = x.PositionType == OrganizationType.MainPosition ? true : false,
                    });
                });
            }
            catch (Exception e)
            {
                // Errors are logged under a key specific to this mapper, so the log shows which
                // kind of record failed.
                LogManager.Error("MapPositionInfosError", $"msg:{e}");
            }
            return positionInfoWebApiModels;
        }

        /// <summary>
        /// Groups carry no parent, so the parent fields are set to empty text and 0. GroupType is
        /// stored as its integer value, and IsSystem is copied unchanged.
        /// </summary>
        public static List<GroupInfoWebApiModel> MapGroupInfos(List<GroupInfo> groupInfos)
        {
            List<GroupInfoWebApiModel> groupInfoWebApiModels = new List<GroupInfoWebApiModel>();
            try
            {
                groupInfos.ForEach(x => {
                    groupInfoWebApiModels.Add(new GroupInfoWebApiModel()
                    {
                        GroupType = (int)x.GroupType,
                        Id = x.ID,
                        IdentityId = x.IdentityId,
                        Name = x.Name,
                        MemberArea = 3,
                        ParentId = "",
                        ParentIdentityId = 0,
                        ParentName = "",
                        Remark = x.Remark,
                        IsSystem = x.IsSystem
                    });
                });
            }
            catch (Exception e)
            {
                // A failure part-way returns the groups mapped so far, and a null input returns an
                // empty list.
                LogManager.Error("MapGroupInfosError", $"msg:{e}");
            }
            return groupInfoWebApiModels;
        }
    }
}
