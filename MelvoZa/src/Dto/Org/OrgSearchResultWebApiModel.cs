using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a search of the organisation found: all members by name, and each kind apart.
    /// </summary>
    public class OrgSearchResultWebApiModel
    {
        public List<MemberInfoWebApiModel> MemberList { get; set; } = new List<MemberInfoWebApiModel>();

        public List<DepartmentInfoWebApiModel> DeptList { get; set; } = new List<DepartmentInfoWebApiModel>();

        public List<PositionInfoWebApiModel> PositionList { get; set; } = new List<PositionInfoWebApiModel>();

        public List<GroupInfoWebApiModel> GroupList { get; set; } = new List<GroupInfoWebApiModel>();

        public List<UserInfoWebApiModel> UserList { get; set; } = new List<UserInfoWebApiModel>();
    }
}
