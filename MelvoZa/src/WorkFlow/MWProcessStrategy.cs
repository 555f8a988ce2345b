using MelvoZa.Data.DataEntities;

namespace MelvoZa.WorkFlow
{
    /// <summary>
    /// A process strategy read from its record (table MwProcessStrategy).
    /// </summary>
    public class MWProcessStrategy : IMWProcessStrategy
    {
        public MWProcessStrategy(MwProcessStrategyDataEntity entity)
        {
        }

        public bool Enabled { get; set; }

        public int EntryId { get; set; }

        public int EntryType { get; set; }

        public string ProcId { get; set; }

        public string StgProcAddress { get; set; }

        public int ProcType { get; set; }

        public string ProcEntryPath { get; set; }
    }
}
