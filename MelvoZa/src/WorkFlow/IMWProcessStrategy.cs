namespace MelvoZa.WorkFlow
{
    /// <summary>
    /// A process (micro-module) strategy of a folder or file: which process runs on it and whether it is on.
    /// </summary>
    public interface IMWProcessStrategy
    {
        int EntryId { get; set; }

        int EntryType { get; set; }

        bool Enabled { get; set; }

        int ProcType { get; set; }

        string ProcId { get; set; }

        string StgProcAddress { get; set; }

        string ProcEntryPath { get; set; }
    }
}
