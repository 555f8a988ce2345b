using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// A member (user, department, position, group) of the function permission table.
    /// </summary>
    public class MemberWebApiModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public MemberType memberType { get; set; }
    }
}
