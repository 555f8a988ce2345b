/*
 * Wraps a contact record as a select-list entry, adding its email and company to whatever the base
 * constructor takes from it.
 */
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.Areas.Api.Models
{
    public class ContactSelectModel : MemberWebApiModel
    {
        public ContactSelectModel(ContactInfo info)
            : base(info)
        {
            email = info.Email;
            company = info.Company;
        }

        public string email { get; set; }

        public string company { get; set; }
    }
}
