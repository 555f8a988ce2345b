using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The sign-in rules of the instance.
    /// </summary>
    public class LoginStrategyInfo
    {
        public SignInRepeatStrgtegy RepeatStrgtegy { get; set; }

        public AuthenticationWay AuthenticationWay { get; set; }

        public ADServerType ADServerType { get; set; }

        public List<ADServerInfo> ADServers { get; set; }

        public bool EnableAutoLogin { get; set; }

        public bool EnableValidateCode { get; set; }

        public bool EnableValidateTwoFactor { get; set; }

        public bool EnableValidateInteg { get; set; }

        public EnableValidateTwoFactorEnum EnableValidateTwoFactorType { get; set; }

        public bool EnableIpFilter { get; set; }

        public List<string> AllowIpRanges { get; set; }

        public List<string> DenyIpRanges { get; set; }

        public int SessionDuration { get; set; }

        /// <summary>
        /// Hosts (separated by commas, semicolons or spaces) that a sign-in may redirect to.
        /// </summary>
        public string RedirectWhiteList { get; set; }

        public bool EnableEscAutoLogin { get; set; }

        public string EscAutoLoginPwd { get; set; }

        public bool EnableEditPwd { get; set; }

        public bool EnableEditUserInfo { get; set; }
    }
}
