/*
 * Groups the affected leader nodes, departments and full positions as lists of the matching web
 * models.
 */
using MelvoZa.WebApiServer.Models;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 删除组织节点执行的操作结果
    /// </summary>
    public class OrgDeletedResult
    {
        public List<OrganizationModel> leaders { get; set; }

        public List<OrgDepartmentModel> departments { get; set; }

        public List<PositionStrongModel> positions { get; set; }
    }
}
