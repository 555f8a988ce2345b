namespace MelvoZa.Website.Core.Model.VDriveModels.Orgnization
{
    /// <summary>
    ///     用户口令策略
    /// </summary>
    public class UserPwdStrategy
    {
        /// <summary>
        ///     口令过期时间
        /// </summary>
        public int PwdExpirationTime { get; set; }

        /// <summary>
        ///     口令最小长度
        /// </summary>
        public int PwdMinLength { get; set; }

        /// <summary>
        ///     口令强度
        /// </summary>
        public int PwdStrength { get; set; }

        /// <summary>
        ///     口令默认值
        /// </summary>
        public string PwdDefaultValue { get; set; }

        /// <summary>
        ///     口令约束,如"数字,字母,特殊字符"
        /// </summary>
        public string PwdConfig { get; set; }

        /// <summary>
        ///     允许密码尝试次数
        /// </summary>
        public int AllowTryTimes { get; set; }
    }
}
