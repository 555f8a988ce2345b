namespace MelvoZa.WebApiServer.Areas.Api.Models
{
    /// <summary>
    /// Posted by the login form; every field is optional at this level and checking is left to the
    /// caller.
    /// </summary>
    public class UserLoginModel
    {
        public UserLoginModel() { }
        /// <summary>
        /// 用户登录账号
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 用户登录密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// domain的IP地址
        /// </summary>
        public string DomainIp { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string ValidateCode { get; set; }
        /// <summary>
        /// 短信验证码
        /// </summary>
        public string ValidateCodeSms { get; set; }
        /// <summary>
        /// 是否安全
        /// </summary>
        public bool Secure { get; set; }

        /// <summary>
        /// Nullable so that an absent value can be told apart from an explicit false.
        /// </summary>
        public bool? RememberAccount { get; set; }
    }
}
