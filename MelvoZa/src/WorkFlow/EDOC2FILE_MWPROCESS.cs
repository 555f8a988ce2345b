namespace MelvoZa.WorkFlow
{
    /// <summary>
    /// The kinds of hand-over that a process makes of a file (MWProcessDocuments.ProcessType).
    /// </summary>
    public enum EDOC2FILE_MWPROCESS
    {
        ISO_TO_RELEASE = 1
    }
}
