/*
 * Full position model. After the base copy, it loads the parent position and the leader positions
 * through PositionService, so building one costs up to two service calls.
 */
using MelvoZa.Dto.Org;
using MelvoZa.WebApiServer.Common;
using static MelvoZa.WebApiServer.Common.WebUtilities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 完整的职位Model
    /// </summary>
    public class PositionStrongModel : PositionModel
    {
        public PositionStrongModel()
        {
           
        }
       
        public PositionStrongModel(PositionInfo positionInfo) : base(positionInfo)
        {
            // The parent is fetched only for a non-blank ParentId and is held as a plain
            // PositionModel, so only one level of parents is loaded.
            if (!string.IsNullOrWhiteSpace(positionInfo.ParentId)) {
                var parent = PositionService.GetPositionById(positionInfo.ParentId);
                if (parent != null) {
                    this.parent = new PositionModel(parent);
                }
            }

            //获取职位的地址领导
            var leaderPositions = WebUtilities.PositionService.GetLeaderPositions(positionInfo.ID);
            // A null result leaves leaderPositions null rather than an empty list.
            if (leaderPositions != null) {
                this.leaderPositions = new List<PositionModel>();

                foreach (PositionInfo item in leaderPositions) {
                    this.leaderPositions.Add(new PositionModel(item));
                }
            }

            MetadataInfo custoizeInfo = null;
            // customizeInfo starts as an empty JObject.
            customizeInfo = new JObject();
            if (custoizeInfo != null) {
                CustomizeHelper.Map(custoizeInfo.Value, customizeInfo);
            }
        }

        public List<PositionModel> leaderPositions { get; set; }

        public JObject customizeInfo { get; set; }

        public PositionModel parent { get; set; }
    }
}
