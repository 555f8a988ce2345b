namespace MelvoZa.Api.UnionSync.SpecifiedFilePlan
{
    /// <summary>
    /// Files to copy now to a folder of a union server.
    /// </summary>
    public class SpecifiedFileSyncParameter
    {
        public int[] FileIds { get; set; }

        public string PlanName { get; set; }

        public int TargetFolderId { get; set; }

        public int TargetSyncId { get; set; }

        public int UpdateStrategy { get; set; }
    }
}
