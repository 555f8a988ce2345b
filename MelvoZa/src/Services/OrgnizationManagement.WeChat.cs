using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial class OrgnizationManagement
    {
        /// <summary>
        /// The account the WeChat (or DingTalk) user is bound to; null when it is bound to none.
        /// </summary>
        public void GetUserNameByWechatName(string weChatName, ref WeChatAssociated associated)
        {
            DmsWeChatAssociatedDataEntity bound = string.IsNullOrEmpty(weChatName) ? null : _instance.DataProviderManager.DmsWeChatAssociatedDataProvider.SelectFirstOrDefault(a => a.WeChatName == weChatName);
            associated = bound == null ? null : new WeChatAssociated { WeChatName = bound.WeChatName, Account = bound.Account };
        }
    }
}
