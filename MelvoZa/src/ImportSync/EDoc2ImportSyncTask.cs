using System;

namespace MelvoZa.ImportSync
{
    /// <summary>
    /// One run of an import plan; Status 0 while it runs, 1 when it has finished, 2 when it stopped on an error.
    /// </summary>
    public class EDoc2ImportSyncTask
    {
        public const int Running = 0;
        public const int Finished = 1;
        public const int Failed = 2;

        public int TaskId { get; set; }

        public int PlanId { get; set; }

        public int Status { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public string Remark { get; set; }
    }
}
