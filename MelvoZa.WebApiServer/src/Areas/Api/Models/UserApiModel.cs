using MelvoZa.Dto.Org;
using System;
using System.Xml.Serialization;

namespace MelvoZa.WebApiServer.Areas.Api.Models
{
    [XmlRoot("UserInfo")]
    public class UserApiModel
    {
        public UserApiModel() { }
        /// <summary>
        /// Copies every field from the org record except Password, which is left null, but SecuQuestion, SecuAnswer, ChangeUserId,
        /// LastChangeTime, LastLoginTime, LastLoginIp and Sort are never set here, so they keep
        /// their defaults in this model.
        /// </summary>
        public UserApiModel(UserInfo userInfo)
        {
            Account = userInfo.Account;
            Birthday = userInfo.Birthday;
            Code = userInfo.Code;
            CreateTime = userInfo.CreateTime;
            CreatorId = userInfo.CreatorId;
            Email = userInfo.Email;
            ExpirationDate = userInfo.ExpirationDate;
            Fax = userInfo.Fax;
            Gender = userInfo.Gender;
            ID = userInfo.ID;
            IdentityId = userInfo.IdentityId;
            MainDepartmentId = userInfo.MainDepartmentId;
            MainDepartmentIdentityId = userInfo.MainDepartmentIdentityId;
            MainDepartmentName = userInfo.MainDepartmentName;
            MainPositionId = userInfo.MainPositionId;
            MainPositionIdentityId = userInfo.MainPositionIdentityId;
            MainPositionName = userInfo.MainPositionName;
            Mobile = userInfo.Mobile;
            Name = userInfo.Name;
            // The password value is not copied, since this model is serialized and whatever
            // it holds here reaches the caller.
            Password = null;
            PasswordLastChangeTime = userInfo.PasswordLastChangeTime;
            PasswordWrongCount = userInfo.PasswordWrongCount;
            Remark = userInfo.Remark;
            Role = userInfo.Role;
            Signed = userInfo.Signed;
            Status = userInfo.Status;
            Telephone = userInfo.Telephone;
            ThirdPartId = userInfo.ThirdPartId;
            // The source property is Lang while the target is DefaultLang; keep the two names
            // mapped here if either side is renamed.
            DefaultLang = userInfo.Lang;
        }

        /// <summary>
        /// 主象Id
        /// </summary>
        public virtual string ID { get; set; }

        /// <summary>
        /// 主象IdentityId
        /// </summary>
        public virtual int IdentityId { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        private string _code;
        /// <summary>
        /// The setter trims surrounding whitespace, so " A01 " is stored and compared as "A01";
        /// null is kept as null.
        /// </summary>
        public virtual string Code
        {
            get { return _code; }
            set
            {
                if (value != null) value = value.Trim();
                _code = value;
            }
        }

        /// <summary>
        /// 第三方程序ID
        /// 有些单位使用第三方程序实现登录验证，在此保存第三方程序的用户ID
        /// </summary>
        public virtual string ThirdPartId { get; set; }

        /// <summary>
        /// 用户登录账号
        /// </summary>
        private string _account;
        /// <summary>
        /// Trimmed the same way as Code, so an account typed with stray spaces matches the stored
        /// one.
        /// </summary>
        public virtual string Account
        {
            get { return _account; }
            set
            {
                if (value != null) value = value.Trim();
                _account = value;
            }
        }

        /// <summary>
        /// 用户登录密码
        /// </summary>
        public virtual string Password { get; set; }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        public virtual string Email { get; set; }

        /// <summary>
        /// 密保问题
        /// </summary>
        public virtual string SecuQuestion { get; set; }

        /// <summary>
        /// 密保答案
        /// </summary>
        public virtual string SecuAnswer { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// 主职岗位Id
        /// </summary>
        public virtual string MainPositionId { get; set; }
        /// <summary>
        /// 主职岗位IdentityId
        /// </summary>
        public virtual int MainPositionIdentityId { get; set; }
        /// <summary>
        /// 主职岗位名称
        /// </summary>
        public virtual string MainPositionName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public virtual Gender Gender { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public virtual UserRole Role { get; set; }

        /// <summary>
        /// 出生日期
        /// 无需限定具体的格式化形式和时区，因此DateTime比DateTimeOffset更适于这类数据用于序列化
        /// </summary>
        public virtual DateTime? Birthday { get; set; }

        /// <summary>
        /// 办公电话
        /// </summary>
        public virtual string Telephone { get; set; }

        /// <summary>
        /// 移动电话
        /// </summary>
        public virtual string Mobile { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public virtual UserStatus Status { get; set; }

        /// <summary>
        /// 传真号码
        /// </summary>
        public virtual string Fax { get; set; }

        /// <summary>
        /// 用户的到期时间，为空时表示永不过期。
        /// 无需限定具体的格式化形式和时区，因此DateTime比DateTimeOffset更适于这类数据用于序列化
        /// </summary>
        public virtual DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// 密码最后修改时间。
        /// 无需限定具体的格式化形式和时区，因此DateTime比DateTimeOffset更适于这类数据用于序列化
        /// </summary>
        public virtual DateTime PasswordLastChangeTime { get; set; }

        /// <summary>
        /// 创建者的用户Id
        /// </summary>
        public virtual string CreatorId { get; set; }

        /// <summary>
        /// 创建时间
        /// 无需限定具体的格式化形式和时区，因此DateTime比DateTimeOffset更适于这类数据用于序列化
        /// </summary>
        public virtual DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改者用户Id
        /// </summary>
        public virtual string ChangeUserId { get; set; }

        /// <summary>
        /// 最后修改时间。
        /// 无需限定具体的格式化形式和时区，因此DateTime比DateTimeOffset更适于这类数据用于序列化
        /// </summary>
        public virtual DateTime? LastChangeTime { get; set; }

        /// <summary>
        /// 上一次登录时间。
        /// 无需限定具体的格式化形式和时区，因此DateTime比DateTimeOffset更适于这类数据用于序列化
        /// </summary>
        public virtual DateTime? LastLoginTime { get; set; }

        /// <summary>
        /// 上一次登录IP
        /// </summary>
        public virtual string LastLoginIp { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public virtual int Sort { get; set; }

        /// <summary>
        /// 是否有数字证书
        /// </summary>
        public virtual bool Signed { get; set; }

        /// <summary>
        /// 密码输入错误次数
        /// </summary>
        public virtual int PasswordWrongCount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }

        /// <summary>
        /// 主职部门Id
        /// </summary>
        public virtual string MainDepartmentId { get; set; }
        /// <summary>
        /// 主职部门IdentityId
        /// </summary>
        public virtual int MainDepartmentIdentityId { get; set; }
        /// <summary>
        /// 主职部门名称
        /// </summary>
        public virtual string MainDepartmentName { get; set; }

        /// <summary>
        /// 桌面客户端会使用这个属性来初始化客户端的语言
        /// </summary>
        public string DefaultLang { get; set; }
    }
}
