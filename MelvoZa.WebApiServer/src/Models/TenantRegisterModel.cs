using System;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 租户用户注册模型
    /// </summary>
    public class TenantRegisterModel
    {
        /// <summary>
        /// Identifies the sign-up session, presumably the one the validation code was issued to.
        /// </summary>
        public string sessionId { get; set; }
        /// <summary>
        /// 租户登陆账户的类型
        /// </summary>
        public MelvoZa.Dto.Org.AccountType accountType { get; set; }
        /// <summary>
        /// 租户登陆账户号码
        /// </summary>
        public string account { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string validateCode { get; set; }
        /// <summary>
        /// 验证码过期时间
        /// </summary>
        public DateTime vcodeExpiredTime { get; set; }
        /// <summary>
        /// 租户用户名
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public string company { get; set; }
        /// <summary>
        /// 个性化域名
        /// </summary>
        public string domainName { get; set; }
    }
}
