namespace MelvoZa.IAppService.Model
{
    /// <summary>
    /// A sign-in: the account and its password (or the credential the user service keeps for it), and the client it comes from.
    /// </summary>
    public class UserLoginDto
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string ClientType { get; set; }

        public string DeviceId { get; set; }

        public string DomainIp { get; set; }

        public string UserHostAddress { get; set; }

        public string IsWechatType { get; set; }

        public string WeChatName { get; set; }
    }
}
