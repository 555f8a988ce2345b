/*
 * Pairs the full model of a newly created position with the organization tree node made for it.
 */
using MelvoZa.WebApiServer.Models;

namespace MelvoZa.WebApiServer.Models
{
    public class PositionCreatedResult
    {
        /// <summary>
        /// 创建的职位
        /// </summary>
        public PositionStrongModel position { get; set; }

        /// <summary>
        /// 创建的部门树节点
        /// </summary>
        public OrganizationModel org { get; set; }
    }
}
