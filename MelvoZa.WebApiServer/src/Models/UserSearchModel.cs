/*
 * Two request models for paged user searches: UserSearchModel with Pascal-case names and
 * UserQueryModel with lower-case ones. UserQueryModel also turns its sort field name into an
 * OrganizationOrder value through the OrderBy property; every other member is a plain settable
 * value.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models {
    /// <summary>
    /// 用户搜索模型类
    /// </summary>
    public class UserSearchModel {
        /// <summary>
        /// 当前第几页
        /// </summary>
        public int PageNumber { get; set; }
        /// <summary>
        /// 每页显示几行数据
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 搜索用户账户号模糊匹配关附健词
        /// </summary>
        public string UserAccount { get; set; }
        /// <summary>
        /// 搜索用户名模糊匹配关附健词
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 排序关附健字段
        /// </summary>
        public string SortName { set; get; }
        /// <summary>
        /// 排序规则: 1 倒序 else 正序
        /// </summary>
        public string SortOrder { get; set; }
        /// <summary>
        /// 当查询的节点为组织或者工作组时一起显示的
        /// </summary>
        public string OrgId { get; set; }

        public OrganizationTreeNodeType OrgType { get; set; }
        /// <summary>
        /// 是否子集，当查询的节点为组织或者工作组时一起显示的
        /// </summary>
        public bool IsChild { get; set; }

        
    }

    /// <summary>
    /// Holds the same kind of search inputs under lower-case names: page and rows for paging, sort
    /// and order for sorting.
    /// </summary>
    public class UserQueryModel {
        /// <summary>
        /// 当前第几页
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 每页显示几行数据
        /// </summary>
        public int rows { get; set; }
        /// <summary>
        /// 排序关附健字段
        /// </summary>
        public string sort { set; get; }
        /// <summary>
        /// 排序规则: 1 倒序 else 正序
        /// </summary>
        public string order { get; set; }
        /// <summary>
        /// 组织部门ID
        /// </summary>
        public string orgId { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        public string account { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string name { get; set; }
        public string content { get; set; }
        public OrganizationTreeNodeType orgType { get; set; }
        /// <summary>
        /// OrderBy reads only sort, so order, the direction field, does not change its value.
        /// Matching is exact and case-sensitive, so "Account", an empty string or null all fall
        /// through to the name-ascending default.
        /// </summary>
        public OrganizationOrder OrderBy
        {
            get
            {
                OrganizationOrder order = OrganizationOrder.UserNameAZAsc;
                // Some pairs of names share one value: gender and genderName, status and
                // statusName, mainPositionName and mainPositionId. "birthday" maps to
                // UserBirthday, the only value here without the AZAsc suffix.
                switch (sort)
                {
                    case "account":
                        order = OrganizationOrder.UserAccountAZAsc;
                        break;
                    case "telephone":
                        order = OrganizationOrder.UserTelAZAsc;
                        break;
                    case "mobile":
                        order = OrganizationOrder.UserMobileAZAsc;
                        break;
                    case "birthday":
                        order = OrganizationOrder.UserBirthday;
                        break;
                    case "email":
                        order = OrganizationOrder.UserEmailAZAsc;
                        break;
                    case "expirationDate":
                        order = OrganizationOrder.UserEndTimeAZAsc;
                        break;
                    case "fax":
                        order = OrganizationOrder.UserFaxAZAsc;
                        break;
                    case "gender":
                    case "genderName":
                        order = OrganizationOrder.UserGenderAZAsc;
                        break;
                    case "TopPersonalMaxFolderSize":
                        order = OrganizationOrder.UserMaxFolderSizeAZAsc;
                        break;
                    case "code":
                        order = OrganizationOrder.UserNumberAZAsc;
                        break;
                    case "statusName":
                    case "status":
                        order = OrganizationOrder.UserStatusAZAsc;
                        break;
                    case "mainDepartmentName":
                        order = OrganizationOrder.UserDeptIdAZAsc;
                        break;
                    case "mainPositionName":
                    case "mainPositionId":
                        order = OrganizationOrder.UserUserPositionAZAsc;
                        break;
                }
                // Sort "mobile" gives UserMobileAZAsc, while sort "department" matches no case and
                // keeps UserNameAZAsc.
                return order;
            }
        }
        /// <summary>
        /// 有效期开始日期
        /// </summary>
        public string startTime { get; set; }
        /// <summary>
        /// 有效期结束日期
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        /// 一起显示子节点(部门专用)
        /// </summary>
        public bool isChild { get; set; }
    }
}
