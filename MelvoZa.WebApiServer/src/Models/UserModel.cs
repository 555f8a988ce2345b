/*
 * Shapes one user for client requests and responses. The UserInfo constructor copies the source
 * fields, formats dates as yyyy-MM-dd strings, and resolves status and gender to display text
 * through CurrentUserSR. The parameterless constructor leaves every value for the caller to set.
 * GridFieldView attributes give chosen properties a label key and a width, and some of them
 * Required = true.
 */
using System;
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Common;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 用户模型，用于请求/返回客户端
    /// </summary>
    public class UserModel
    {
        public UserModel()
        {
        }

        /// <summary>
        /// user must be non-null, since every field is read from it. remark, sort and secLevelName
        /// are not filled here and keep their defaults.
        /// </summary>
        public UserModel(UserInfo user)
        {
            id = user.ID;
            name = user.Name;
            account = user.Account;
            code = user.Code;
            status = user.Status;
            // status keeps the raw enum value and statusName its display text, so clients receive
            // both.
            statusName = GetStatusName(user.Status);
            telephone = user.Telephone;
            mobile = user.Mobile;
            // Nullable dates are formatted only when present; otherwise birthday, expirationDate
            // and enableTime stay null. The format zero-pads month and day, so the text is always
            // ten characters.
            if (user.Birthday != null)
            {
                // The cast unwraps the nullable value and is safe only because of the null check
                // above, since casting a null value throws InvalidOperationException.
                birthday = ((DateTime)user.Birthday).ToString("yyyy-MM-dd");
            }

            email = user.Email;

            if (user.ExpirationDate != null)
            {
                expirationDate = ((DateTime)user.ExpirationDate).ToString("yyyy-MM-dd");
            }
            if (user.EnableTime != null)
            {
                enableTime = ((DateTime)user.EnableTime).ToString("yyyy-MM-dd");
            }
            secLevel = user.SecLevel;
            // CreateTime is read without a null check, so createTime is always set.
            createTime = user.CreateTime.ToString("yyyy-MM-dd");
            fax = user.Fax;
            gender = user.Gender;
            genderName = GetGenderName(user.Gender);
            mainPositionName = user.MainPositionName;
            mainPositionId = user.MainPositionId;
            mainDepartmentName = user.MainDepartmentName;
            EnablePersonFolder = user.EnablePersonFolder;
            // The limit is copied from MaxFolderSzie as a long, with no unit conversion.
            TopPersonalMaxFolderSize = user.MaxFolderSzie;
            mainDepartmentId = user.MainDepartmentId;

        }

        /// <summary>
        /// 获取状态名称
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        protected string GetStatusName(UserStatus status)
        {
            // The three listed statuses give CurrentUserSR's string for a fixed key. Any other
            // status gives an empty string.
            switch (status)
            {
                case UserStatus.Lock:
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
        /// 获取性别名称
        /// </summary>
        /// <param name="gender"></param>
        /// <returns></returns>
        protected string GetGenderName(Gender gender)
        {
            // Male, Female and None each map to a text key. Any other value gives an empty string.
            switch (gender)
            {
                case Gender.Male:
                    return WebUtilities.CurrentUserSR.GetString("user_gender_man");
                case Gender.None:
                    return WebUtilities.CurrentUserSR.GetString("user_gender_unkown");
                case Gender.Female:
                    return WebUtilities.CurrentUserSR.GetString("user_gender_woman");
                default:
                    return "";
            }
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [GridFieldView(Lable = "user_name", Required = true, Width = "120px")]
        public string name { get; set; }

        /// <summary>
        /// 登录账户
        /// </summary>
        [GridFieldView(Lable = "user_account", Required = true, Width = "100px")]
        public string account { get; set; }

        /// <summary>
        /// 人员编码
        /// </summary>
        [GridFieldView(Lable = "code", Width = "80px")]
        public string code { get; set; }

        /// <summary>
        /// 状态名
        /// </summary>
        [GridFieldView(Lable = "status", Width = "100px")]
        public string statusName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public UserStatus status { get; set; }

        /// <summary>
        /// 主岗位名称
        /// </summary>
        [GridFieldView(Lable = "pos_main", Required = true, Width = "100px")]        
        public string mainPositionName { get; set; }
        /// <summary>
        /// 主岗位ID
        /// </summary>
        public string mainPositionId { get; set; }

        /// <summary>
        /// 主部门名称
        /// </summary>
        [GridFieldView(Lable = "department", Width = "100px")]
        public string mainDepartmentName { get; set; }
        /// <summary>
        /// 主部门ID
        /// </summary>
        public string mainDepartmentId { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        [GridFieldView(Lable = "user_email", Width = "170px")]
        public string email { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        [GridFieldView(Lable = "telephone", Width = "100px")]
        public string telephone { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [GridFieldView(Lable = "mobile", Width = "100px")]
        public string mobile { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public Gender gender { get; set; }
        /// <summary>
        /// 性别名
        /// </summary>
        [GridFieldView(Lable = "gender", Width = "100px")]
        public string genderName { get; set; }

        /// <summary>
        /// 传真号
        /// </summary>
        [GridFieldView(Lable = "fax", Width = "100px")]
        public string fax { get; set; }

        /// <summary>
        /// 账号过期时间
        /// </summary>
        [GridFieldView(Lable = "expirationDate", Width = "100px")]
        public string expirationDate { get; set; }
        /// <summary>
        /// The enable date as yyyy-MM-dd. The UserInfo constructor fills it only when EnableTime
        /// has a value, and unlike most display fields it has no GridFieldView attribute.
        /// </summary>
        public string enableTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        [GridFieldView(Lable = "birthday", Width = "100px")]
        public string birthday { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int sort { get; set; }

        /// <summary>
        /// 个人文档限额
        /// </summary>
        [GridFieldView(Lable = "TopPersonalMaxFolderSize", Width = "100px")]
        public long TopPersonalMaxFolderSize { get; set; }

        /// <summary>
        /// 密级
        /// </summary>
        public int secLevel { get; set; }

        /// <summary>
        /// 密级名称
        /// </summary>
        public string secLevelName { get; set; }
        /// <summary>
        /// 个人文档开启
        /// </summary>
        public bool EnablePersonFolder { get; set; }
    }
}
