namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The account a WeChat (or DingTalk) user is bound to.
    /// </summary>
    public class WeChatAssociated
    {
        public string WeChatName { get; set; }

        public string Account { get; set; }
    }
}
