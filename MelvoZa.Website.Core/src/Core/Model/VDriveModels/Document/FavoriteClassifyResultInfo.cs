/*
 * Shared result code and message plus a total count and FavoriteClassifyInfo list.
 */
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class FavoriteClassifyResultInfo : ResultInfo
    {
        public int TotalCount { get; set; }

        public List<FavoriteClassifyInfo> FavoriteClassifyInfoList { get; set; }
    }
}
