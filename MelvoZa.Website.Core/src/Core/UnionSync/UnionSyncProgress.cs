using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.UnionSync;

namespace MelvoZa.Website.Core.UnionSync
{
    /// <summary>
    /// The files a run is copying now, as the sync worker reports them, by run and file, until their log is written.
    /// </summary>
    public static class UnionSyncProgress
    {
        private static readonly ConcurrentDictionary<(int TaskId, string ObjectId), EDoc2UnionSyncLog> Progress = new ConcurrentDictionary<(int, string), EDoc2UnionSyncLog>();

        public static void SaveProgress(EDoc2UnionSyncLog log)
        {
            Progress[(log.TaskId, log.ObjectId)] = log;
        }

        public static List<EDoc2UnionSyncLog> GetSyncProgressList(int taskId)
        {
            return Progress.Where(p => p.Key.TaskId == taskId).Select(p => p.Value).ToList();
        }

        public static void Clear(int taskId)
        {
            foreach (var key in Progress.Keys.Where(k => k.TaskId == taskId))
            {
                Progress.TryRemove(key, out _);
            }
        }

        public static void Clear(int taskId, string objectId)
        {
            Progress.TryRemove((taskId, objectId), out _);
        }
    }

    /// <summary>
    /// Files to copy now to a folder of a union server, as the page sends them (ids comma separated).
    /// </summary>
    public class SpecifiedFileSyncModel
    {
        public string FileIds { get; set; }

        public string PlanName { get; set; }

        public int TargetFolderId { get; set; }

        public int TargetSyncId { get; set; }

        public int UpdateStrategy { get; set; }
    }
}
