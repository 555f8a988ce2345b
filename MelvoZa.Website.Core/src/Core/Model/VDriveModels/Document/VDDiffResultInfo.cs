/*
 * Sync-difference result extending ResultInfo with a count, a time string and the changed
 * watch-file records.
 */
using System.Collections.Generic;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class VDDiffResultInfo : ResultInfo
    {
        public int Count { get; set; }

        public string DiffTime { get; set; }

        public IList<SynWatchFile> SynWatchFileList { get; set; }

    }
}
