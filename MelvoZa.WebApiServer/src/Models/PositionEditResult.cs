/*
 * Result of editing a position: the leader nodes removed and added, as organization tree nodes,
 * plus the updated full position model.
 */
using MelvoZa.WebApiServer.Models;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models
{
    public class PositionEditResult
    {
        /// <summary>
        /// 地址领导
        /// </summary>
        public List<OrganizationModel> deletedLeaders { get; set; }
        /// <summary>
        /// 新增地址领导
        /// </summary>
        public List<OrganizationModel> createdLeaders { get; set; }

        public PositionStrongModel position { get; set; }
    }
}
