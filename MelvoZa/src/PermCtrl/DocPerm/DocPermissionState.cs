namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// How a permission line stands against the stored one: unchanged, offline, or deleted.
    /// </summary>
    public enum DocPermissionState
    {
        NoPatch = 0,
        Offline = 1,
        Deleted = 2
    }
}
