/*
 * Identifies a tree node by org id and tree node type.
 */
namespace MelvoZa.WebApiServer.Models
{
    public class OrgTreeNodeModel
    {
        public string orgId { get; set; }

        public OrganizationTreeNodeType orgType { get; set; }
    }
}
