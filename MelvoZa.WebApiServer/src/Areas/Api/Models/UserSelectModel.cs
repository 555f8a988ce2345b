/*
 * Wraps a user record as a select-list entry, adding display text, department, account and email
 * to what the base constructor takes.
 */
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.Areas.Api.Models
{
    public class UserSelectModel : MemberWebApiModel
    {
        public UserSelectModel(UserInfo userInfo)
            : base(userInfo)
        {
            // Name X with account x1 gives "X(x1)"; a null part formats as empty text.
            nameAndAccount = string.Format("{0}({1})", userInfo.Name, userInfo.Account);
            departmentName = userInfo.MainDepartmentName;
            account = userInfo.Account;
            email = userInfo.Email;
        }

        public string nameAndAccount { get; set; }

        public string departmentName { get; set; }

        public string account { get; set; }

        public string email { get; set; }
    }
}
