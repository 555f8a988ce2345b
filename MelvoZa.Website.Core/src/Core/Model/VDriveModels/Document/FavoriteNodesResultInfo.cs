/*
 * Shared result code and message plus a FavoriteNodeInfo list.
 */
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class FavoriteNodesResultInfo : ResultInfo
    {
        public List<FavoriteNodeInfo> FavorNodeList { get; set; }
    }
}
