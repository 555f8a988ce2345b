using MelvoZa.Dto.Org;
using System;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// State of one password recovery attempt.
    /// </summary>
    public class RetrievePasswordModel
    {
        public string sessionId { get; set; }

        public string userId { get; set; }

        /// <summary>
        /// 账户
        /// <para>找回密码时，这个属性是客户填写的找回账户</para>
        /// </summary>
        public string account { get; set; }
        /// <summary>
        /// 账户姓名
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// 这个参数是客户选择的账户类型
        /// </summary>
        public AccountType accountType { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string validateCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createTime { get; set; }

        /// <summary>
        /// 验证码有效时间,单位为秒
        /// </summary>
        public int expiredSeconds { get; set; }

        //修改密码
        /// <summary>
        /// 密码
        /// </summary>
        public string password { set; get; }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string checkpassword { set; get; }
    }
}
