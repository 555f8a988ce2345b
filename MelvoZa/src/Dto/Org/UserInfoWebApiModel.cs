using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A user as the REST API gives it.
    /// </summary>
    public class UserInfoWebApiModel : MemberInfoWebApiModel
    {
        public string DepartmentName { get; set; }

        public int DeptId { get; set; }

        public DateTime UserBirthday { get; set; }

        public string UserCode { get; set; }

        public string UserEmail { get; set; }

        public DateTime? UserExpiredTime { get; set; }

        public int UserGender { get; set; }

        public string UserLoginName { get; set; }

        public string UserMobile { get; set; }

        public string UserRealName { get; set; }

        public DateTime UserRegisterTime { get; set; }

        public int UserState { get; set; }

        public string UserTelephone { get; set; }

        public int UserRole { get; set; }

        public int UserFolderId { get; set; }

        public int UserSortOrder { get; set; }
    }
}
