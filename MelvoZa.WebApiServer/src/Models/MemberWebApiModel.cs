using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A member (user, department, position, group) of the function permission table and the member pickers.
    /// </summary>
    public class MemberWebApiModel
    {
        public MemberWebApiModel()
        {
        }

        public MemberWebApiModel(UserInfo user)
        {
            id = user.ID;
            name = user.Name;
            memberType = MemberType.User;
        }

        /// <summary>
        /// A contact is taken as a user.
        /// </summary>
        public MemberWebApiModel(ContactInfo contact)
        {
            id = contact.ID;
            name = contact.Name;
            memberType = MemberType.User;
        }

        public string id { get; set; }
        public string name { get; set; }
        public MemberType memberType { get; set; }
    }
}
