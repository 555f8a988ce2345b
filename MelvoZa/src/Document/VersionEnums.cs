namespace MelvoZa.Document
{
    /// <summary>
    /// A file's state as the version handlers test it (the values of EDoc2FileStatus).
    /// </summary>
    public enum EdocFileState
    {
        EdocFileStateNormal = 0
    }

    /// <summary>
    /// A version's state: submitted once its upload is finished (the values of EDoc2FileStatus).
    /// </summary>
    public enum EdocFileVerStatus
    {
        Submited = 0
    }

    /// <summary>
    /// The kinds of version strategy a folder's check-in follows.
    /// </summary>
    public static class StrategyVersionType
    {
        public const int SysOnly = 0;
        public const int OfficeVer = 1;
    }

    /// <summary>
    /// Permission bits a user's final permission on a file is tested for.
    /// </summary>
    public enum EDoc2PermType
    {
        None = 0,
        SecVersion = 0x1000
    }
}
