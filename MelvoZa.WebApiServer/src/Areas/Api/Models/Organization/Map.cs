/*
 * Converts organization records for departments, groups, positions, users and contacts into the
 * web API models sent by the REST side. Each kind has a single-record Convert that builds a new
 * model field by field, and a list Convert that runs it over a source list and appends the
 * results. Users and contacts pass their gender through GenderConvert, and users their status
 * through UserStatusConvert, turning enums into integer codes. Department, group, position and
 * user models are tagged with a MemberArea value for their kind, while contact models are not.
 */
using MelvoZa.Dto.Org;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.WebApiServer.Areas.Api.Models.Organization
{
    /// <summary>
    /// 将SOAP的结果类型转换为REST的结果类型
    /// </summary>
    public class Map
    {
        /// <summary>
        /// 部门
        /// </summary>
        public static DepartmentInfoWebApiModel Convert(DepartmentInfo sInfo)
        {
            // sInfo must not be null, since its properties are read directly. The department name
            // fills both Name and DeptName, and PositionId receives the manager position's
            // identity id rather than a plain id.
            var item = new DepartmentInfoWebApiModel
            {
                DeptCode = sInfo.Code,
                Id = sInfo.ID,
                IdentityId = sInfo.IdentityId,
                Name = sInfo.Name,
                DeptName = sInfo.Name,
                ParentIdentityId = sInfo.ParentIdentityId,
                ParentId = sInfo.ParentId,
                ParentName = sInfo.ParentName,
                DeptRemark = sInfo.Remark,
                DeptSortOrder = sInfo.Sort,
                PositionId = sInfo.ManagerPositionIdentityId,
                MemberArea = (int)PriroRoMemberArea.Department
            };

            return item;
        }

        /// <summary>
        /// 部门
        /// </summary>
        public static List<DepartmentInfoWebApiModel> Convert(List<DepartmentInfoWebApiModel> list, IList<DepartmentInfo> sList)
        {
            // A list supplied by the caller is appended to and returned as the same object, so the
            // caller sees the additions; only a null list gets a new one. A null or empty sList
            // returns the list unchanged.
            List<DepartmentInfoWebApiModel> resultList = list ?? new List<DepartmentInfoWebApiModel>();

            // The Where lambda stores each converted model in this captured variable and Select
            // then returns it, which works because LINQ streams each element through Where and
            // then Select before taking the next. The single-record Convert always returns a new
            // model, so nothing is filtered out: three departments in give three models appended.
            DepartmentInfoWebApiModel info = null;

            if (null != sList && 0 < sList.Count)
                resultList.AddRange(sList
                    .Where(sItem => null != (info = Convert(sItem)))
                    .Select(sItem => info));

            return resultList;
        }

        /// <summary>
        /// 群组
        /// </summary>
        public static List<GroupInfoWebApiModel> Convert(List<GroupInfoWebApiModel> list, IList<GroupInfo> sList)
        {
            List<GroupInfoWebApiModel> resultList = list ?? new List<GroupInfoWebApiModel>();

            // Same capture-and-return pattern as the department list, so every group is appended.
            GroupInfoWebApiModel info = null;

            if (null != sList && 0 < sList.Count)
                resultList.AddRange(sList
                    .Where(sItem => null != (info = Convert(sItem)))
                    .Select(sItem => info));

            return resultList;
        }

        /// <summary>
        /// 群组
        /// </summary>
        public static GroupInfoWebApiModel Convert(GroupInfo sInfo)
        {
            // ParentId is an empty string for every group, and GroupType is stored as its
            // underlying integer value.
            var item = new GroupInfoWebApiModel
            {
                IdentityId = sInfo.IdentityId,
                Id = sInfo.ID,
                IsSystem = sInfo.IsSystem,
                Name = sInfo.Name,
                ParentId = string.Empty,
                Remark = sInfo.Remark,
                GroupType = (int)sInfo.GroupType,
                MemberArea = (int)PriroRoMemberArea.Group
            };

            return item;
        }

        /// <summary>
        /// 岗位
        /// </summary>
        public static List<PositionInfoWebApiModel> Convert(List<PositionInfoWebApiModel> list, IList<PositionInfo> sList)
        {
            List<PositionInfoWebApiModel> resultList = list ?? new List<PositionInfoWebApiModel>();

            // Same capture-and-return pattern, so every position is appended.
            PositionInfoWebApiModel info = null;

            if (null != sList && 0 < sList.Count)
                resultList.AddRange(sList
                    .Where(sItem => null != (info = Convert(sItem)))
                    .Select(sItem => info));

            return resultList;
        }

        /// <summary>
        /// 岗位
        /// </summary>
        public static PositionInfoWebApiModel Convert(PositionInfo sInfo)
        {
            // IsPrincipalPosition is true only when PositionType equals
            // OrganizationType.PrincipalPosition; DeptId takes the department's identity id and
            // Level takes LevelId.
            var item = new PositionInfoWebApiModel
            {
                IdentityId = sInfo.IdentityId,
                Name = sInfo.Name,
                Id = sInfo.ID,
                PositionCode = sInfo.Code,
                DeptId = sInfo.DepartmentIdentityId,
                IsPrincipalPosition = sInfo.PositionType == OrganizationType.PrincipalPosition,
                Level = sInfo.LevelId,
                PositionName = sInfo.Name,
                ParentId = sInfo.ParentId,
                ParentIdentityId = sInfo.ParentIdentityId,
                ParentName = sInfo.ParentName,
                Remark = sInfo.Remark,
                SortOrder = sInfo.Sort,
                MemberArea = (int)PriroRoMemberArea.Position
            };

            return item;
        }

        /// <summary>
        /// 人员
        /// </summary>
        public static List<UserInfoWebApiModel> Convert(List<UserInfoWebApiModel> list, IList<UserInfo> sList)
        {
            List<UserInfoWebApiModel> resultList = list ?? new List<UserInfoWebApiModel>();

            // Same capture-and-return pattern, so every user is appended.
            UserInfoWebApiModel item = null;

            if (null != sList && 0 < sList.Count)
                resultList.AddRange(sList
                    .Where(sItem => null != (item = Convert(sItem)))
                    .Select(sItem => item));

            return resultList;
        }

        /// <summary>
        /// 人员
        /// </summary>
        public static UserInfoWebApiModel Convert(UserInfo sUser)
        {
            // The user's Name fills both Name and, below, UserRealName; DeptId takes the main
            // department's identity id.
            UserInfoWebApiModel user = new UserInfoWebApiModel
            {
                IdentityId = sUser.IdentityId,
                Name = sUser.Name,
                DepartmentName = sUser.MainDepartmentName,
                DeptId = sUser.MainDepartmentIdentityId,
                MemberArea = (int)PriroRoMemberArea.User
            };
            // A missing birthday is skipped, leaving UserBirthday at the model's own default.
            if (sUser.Birthday.HasValue)
            {
                user.UserBirthday = sUser.Birthday.Value;
            }
            user.UserCode = sUser.Code;

            user.UserEmail = sUser.Email;

            // Likewise, only a present expiration date is copied.
            if (sUser.ExpirationDate.HasValue)
            {
                user.UserExpiredTime = sUser.ExpirationDate;
            }
            // For example, Gender.Female becomes 4 and Gender.Male becomes 2.
            user.UserGender = GenderConvert(sUser.Gender);
            user.Id = sUser.ID;
            user.UserLoginName = sUser.Account;
            user.UserMobile = sUser.Mobile;
            user.UserRealName = sUser.Name;
            user.UserRegisterTime = sUser.CreateTime;
            // For example, Activated becomes 1, while Inactivated and WaitingForCheck both become
            // 2.
            user.UserState = UserStatusConvert(sUser.Status);
            user.UserTelephone = sUser.Telephone;
            // Role is sent as the enum's underlying integer.
            user.UserRole = (int)sUser.Role;
            return user;
        }

        /// <summary>
        /// 联系人
        /// </summary>
        public static ContactInfoWebApiModel Convert(ContactInfo contactInfo)
        {
            // contactInfo must not be null. No MemberArea is set for contacts, and Birthday and
            // IsPublic are copied unchanged.
            var item = new ContactInfoWebApiModel();
            item.Id = contactInfo.ID;
            item.IdentityId = contactInfo.IdentityId;
            item.Name = contactInfo.Name;
            item.Company = contactInfo.Company;
            item.Email = contactInfo.Email;
            item.Fax = contactInfo.Fax;
            item.Gender = GenderConvert(contactInfo.Gender);
            item.Birthday = contactInfo.Birthday;
            item.IsPublic = contactInfo.IsPublic;
            item.Mobile = contactInfo.Mobile;

            return item;
        }

        /// <summary>
        /// 联系人
        /// </summary>
        public static List<ContactInfoWebApiModel> Convert(List<ContactInfoWebApiModel> list, IList<ContactInfo> sList)
        {
            List<ContactInfoWebApiModel> resultList = list ?? new List<ContactInfoWebApiModel>();

            // Same capture-and-return pattern, so every contact is appended.
            ContactInfoWebApiModel item = null;

            if (null != sList && 0 < sList.Count)
                resultList.AddRange(sList
                    .Where(sItem => null != (item = Convert(sItem)))
                    .Select(sItem => item));

            return resultList;
        }

        /// <summary>
        /// 将Soap的Gender枚举转换为Rest的枚举 
        /// 男 2
        /// 女 4
        /// </summary>
        public static int GenderConvert(Gender gender)
        {
            int res;
            switch (gender)
            {
                case Gender.Female:
                    {
                        res = 4;
                        break;
                    }
                case Gender.Male:
                    {
                        res = 2;
                        break;
                    }
                // Unspecified maps to 1, which is GENDER_UNSPECIFIED in PriroRo2ApiConst.
                case Gender.Unspecified:
                    {
                        res = 1;
                        break;
                    }
                // Any Gender value not named above is reported as 2, the male code.
                default:
                    {
                        res = 2;
                        break;
                    }
            }

            return res;
        }

        /// <summary>
        /// 将Soap的UserStatus枚举转换为Rest的枚举 
        /// unknow 1
        /// Y 1
        /// N 2
        /// W-C 2
        /// </summary>
        public static int UserStatusConvert(UserStatus status)
        {
            int res;
            switch (status)
            {
                // WaitingForCheck and Inactivated both map to 2, which is USER_STATE_BLOCKED in
                // PriroRo2ApiConst.
                case UserStatus.WaitingForCheck:
                    {
                        res = 2;
                        break;
                    }
                case UserStatus.Inactivated:
                    {
                        res = 2;
                        break;
                    }
                case UserStatus.Activated:
                    {
                        res = 1;
                        break;
                    }
                // Every other status, Activated included, maps to 1, USER_STATE_NORMAL; no input
                // yields 0 or 4.
                default:
                    {
                        res = 1;
                        break;
                    }
            }

            return res;
        }
    }
}
