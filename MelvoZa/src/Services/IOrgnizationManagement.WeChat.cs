using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    public partial interface IOrgnizationManagement
    {
        void GetUserNameByWechatName(string weChatName, ref WeChatAssociated associated);
    }
}
