/*
 * Maps organisation user data into shapes returned to clients. UserDetailsModel extends UserModel
 * with the user's groups and positions, which its constructor fetches through WebUtilities
 * services. UserDictionaryModel is a dictionary keyed by camelCase names matching UserModel's
 * properties. It is built from a full UserModel or, through two static factories, from subsets of
 * other user types. Its static mappers turn those camelCase names into UserInfo property names or
 * OrganizationOrder values, falling back to Name.
 */
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Common;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 用户模型，用于请求/返回客户端
    /// </summary>
    public class UserDetailsModel : UserModel
    {
     

        /// <summary>
        /// Leaves groups and positions null and every base property at its default.
        /// </summary>
        public UserDetailsModel()
        {       
        }

        /// <summary>
        /// 用户基本信息及用户所拥有的岗位/部门信息
        /// </summary>
        /// <param name="userInfo"></param>
        public UserDetailsModel(UserInfo userInfo)
            : base(userInfo)
        {
            // Each call to this constructor queries the group service and the position service
            // once. A null result leaves the matching list null rather than empty, so readers must
            // handle both cases.
            var groups = WebUtilities.UserService.GetGroupList(userInfo.ID);
            if (groups != null)
            {
                this.groups = new List<GroupModel>();
                foreach (var group in groups)
                {
                    this.groups.Add(new GroupModel(group));
                }
            }

            var positions = WebUtilities.PositionService.GetUserPositionsOfUser(userInfo.ID);
            if (positions != null)
            {
                //将主岗位排在第一
                positions = positions.OrderByDescending(x=>x.Main).ToList();
                this.positions = new List<UserPositionModel>();
                foreach (var pos in positions)
                {
                    this.positions.Add(new UserPositionModel(pos));
                }
            }
        }

        /// <summary>
        /// 用户的岗位信息
        /// </summary>
        public List<UserPositionModel> positions { get; set; }

        /// <summary>
        /// 用户的群组信息
        /// </summary>
        public List<GroupModel> groups { get; set; }
    }


    /// <summary>
    /// 以字典映射用户对象类
    /// </summary>
    public class UserDictionaryModel : Dictionary<string, object>
    {
        public UserDictionaryModel()
        {
        }

        public UserDictionaryModel(UserInfo userInfo)
        {
            // Building through UserModel reuses its formatting, so dates arrive as yyyy-MM-dd
            // strings or null, and status and gender carry their resolved display text.
            var umodel = new UserModel(userInfo);
            // Dictionary.Add throws on a duplicate key. Each key here is added once, so
            // construction succeeds, but adding any of these keys again later would throw.
            this.Add("account", umodel.account);
            this.Add("birthday", umodel.birthday);
            this.Add("code", umodel.code);
            this.Add("email", umodel.email);
            this.Add("expirationDate", umodel.expirationDate);
            this.Add("enableTime", umodel.enableTime);
            this.Add("createTime", umodel.createTime);
            this.Add("fax", umodel.fax);
            this.Add("gender", umodel.gender);
            this.Add("genderName", umodel.genderName);
            this.Add("id", umodel.id);
            this.Add("mainPositionId", umodel.mainPositionId);
            this.Add("mainPositionName", umodel.mainPositionName);
            this.Add("mainDepartmentName", umodel.mainDepartmentName);
            this.Add("mobile", umodel.mobile);
            this.Add("name", umodel.name);
            this.Add("status", umodel.status);
            this.Add("statusName", umodel.statusName);
            this.Add("telephone", umodel.telephone);
            this.Add("TopPersonalMaxFolderSize", umodel.TopPersonalMaxFolderSize);
        }

        /// <summary>
        /// 用户（带密级）模型映射
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static UserDictionaryModel MapUserSecLevel(UserInfoExt userInfo)
        {
            // Holds only the identifying, position and status fields plus secLevelName, which is
            // taken straight from the source. It carries no dates, contact details or folder
            // limit.
            var umodel = new UserDictionaryModel();
            umodel.Add("account", userInfo.Account);
            umodel.Add("code", userInfo.Code);
            umodel.Add("id", userInfo.ID);
            umodel.Add("mainPositionId", userInfo.MainPositionId);
            umodel.Add("mainPositionName", userInfo.MainPositionName);
            umodel.Add("status", userInfo.Status);
            umodel.Add("statusName", GetStatusName(userInfo.Status));
            umodel.Add("name", userInfo.Name);
            umodel.Add("secLevelName", userInfo.SecLevelName);
            return umodel;
        }

        /// <summary>
        /// 个人空间存储限额用户模型映射
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static UserDictionaryModel MapUserStrategy(UserInfoStrategy userInfo)
        {
            var umodel = new UserDictionaryModel();
            umodel.Add("account", userInfo.Account);
            umodel.Add("code", userInfo.Code);
            umodel.Add("id", userInfo.ID);
            umodel.Add("mainPositionId", userInfo.MainPositionId);
            umodel.Add("name", userInfo.Name);
            umodel.Add("status", userInfo.Status);
            umodel.Add("statusName", GetStatusName(userInfo.Status));
            // The keys IsShare, IsOutgoing and TopPersonalMaxFolderSize differ from the source
            // member names Share, outgoing and MaxFolderSzie, and clients read the key names.
            umodel.Add("IsShare", userInfo.Share);
            umodel.Add("IsOutgoing", userInfo.outgoing);
            umodel.Add("TopPersonalMaxFolderSize", userInfo.MaxFolderSzie);
            return umodel;
        }

        /// <summary>
        /// 用户状态名称
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private static string GetStatusName(UserStatus status)
        {
            // The three listed statuses yield the string CurrentUserSR.GetString returns for a
            // fixed key. Any other status yields an empty string.
            switch (status)
            {
                case UserStatus.Locked:
                    return WebUtilities.CurrentUserSR.GetString("user_status_lock");
                case UserStatus.Logoff:
                    return WebUtilities.CurrentUserSR.GetString("user_status_logoff");
                case UserStatus.Normal:
                    return WebUtilities.CurrentUserSR.GetString("user_status_normal");
                default:
                    return "";
            }
        }

        /// <summary>
        /// 对用户模型属性名称进行映射转换，将驼峰式的用户模式属性名映射为UserInfo用户类的属性名
        /// </summary>
        /// <param name="userModelPropertyName"></param>
        /// <returns></returns>
        public static string MapUserPropertyName(string userModelPropertyName)
        {     
                // The result starts as Name, so any unmatched input, including "name", "id" or
                // null, maps to Name. Example: "expirationDate" becomes ExpirationTime and
                // "genderName" becomes Gender.
                string mapedPropertyName = "Name";
                switch (userModelPropertyName)
                {
                    case "account":
                        mapedPropertyName = "Account";
                        break;
                    case "birthday":
                        mapedPropertyName = "Birthday";
                        break;
                    case "code":
                        mapedPropertyName = "Code";
                        break;
                    case "email":
                        mapedPropertyName = "Email";
                        break;
                    case "expirationDate":
                        mapedPropertyName = "ExpirationTime";
                        break;
                    case "fax":
                        mapedPropertyName = "Fax";
                        break;
                    case "genderName":
                        mapedPropertyName = "Gender";
                        break;
                    // The display field mainPositionName maps to the id property MainPositionId,
                    // not to a name property. In the same way, statusName and genderName map to
                    // their underlying Status and Gender.
                    case "mainPositionName":
                        mapedPropertyName = "MainPositionId";
                        break;
                    case "mobile":
                        mapedPropertyName = "Mobile";
                        break;
                    case "statusName":
                        mapedPropertyName = "Status";
                        break;
                    case "telephone":
                        mapedPropertyName = "Telephone";
                        break;
                }

                return mapedPropertyName;          
        }

        /// <summary>
        /// 对用户模型属性名称进行映射转换，将驼峰式的用户模式属性名映射为OrganizationOrder枚举值
        /// </summary>
        /// <param name="userModelPropertyName"></param>
        /// <returns></returns>
        public static OrganizationOrder MapOrder(string userModelPropertyName)
        {
            // Accepts the same inputs as MapUserPropertyName, gives matching results and uses the
            // same Name fallback. A field added to one method needs a case in the other to keep
            // the two aligned.
            OrganizationOrder result;

            switch (userModelPropertyName)
            {
                case "account":
                    result = OrganizationOrder.Account;
                    break;
                case "birthday":
                    result = OrganizationOrder.Birthday;
                    break;
                case "code":
                    result = OrganizationOrder.Code;
                    break;
                case "email":
                    result = OrganizationOrder.Email;
                    break;
                case "expirationDate":
                    result = OrganizationOrder.ExpirationTime;
                    break;
                case "fax":
                    result = OrganizationOrder.Fax;
                    break;
                case "genderName":
                    result = OrganizationOrder.Gender;
                    break;
                case "mainPositionName":
                    result = OrganizationOrder.MainPositionId;
                    break;
                case "mobile":
                    result = OrganizationOrder.Mobile;
                    break;
                case "statusName":
                    result = OrganizationOrder.Status;
                    break;
                case "telephone":
                    result = OrganizationOrder.Telephone;
                    break;
                default:
                    result = OrganizationOrder.Name;
                    break;
            }

            return result;
        }
    }
}
