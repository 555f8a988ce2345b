using MelvoZa.Dto.Common;
using MelvoZa.Website;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The organisation's answers in the form the application services give them.
    /// </summary>
    public class OrgAppService
    {
        /// <summary>
        /// Whether the token is signed in.
        /// </summary>
        public Result<bool> CheckUserTokenValidity(string token)
        {
            return new Result<bool>(((int)ResultCode.Success).ToString())
            {
                Data = WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token)
            };
        }
    }
}
