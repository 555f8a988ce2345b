using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A WeChat (or DingTalk) user bound to an account (table DmsWeChatAssociated): its sign-in there signs the account in.
    /// </summary>
    public class DmsWeChatAssociatedDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string WeChatName { get; set; }

        public string Account { get; set; }
    }
}
