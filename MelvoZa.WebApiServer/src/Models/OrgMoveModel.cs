/*
 * Names an organization to move by its id and OrganizationType.
 */
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class OrgMoveModel
    {
        public string orgId { get; set; }

        public OrganizationType orgType { get; set; }
    }
}
