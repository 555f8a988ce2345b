namespace MelvoZa.FDFS
{
    /// <summary>
    /// Lists of storage rules: the first four are the rule kinds the admin pages create (codes 0 to 3); the
    /// others are the rules that pick a storage of a region (StorageManagement), a region for uploads (UPLOAD),
    /// and where converted files and imported history data go.
    /// </summary>
    public enum StorageRuleType
    {
        Scope = 0,
        File = 1,
        Folder = 2,
        Weight = 3,
        StorageManagement = 4,
        UPLOAD = 5,
        Conversion = 6,
        HistoryData = 7
    }
}
