namespace MelvoZa.Share
{
    /// <summary>
    /// The permission bits of a share (EDoc2Share.SharePermission).
    /// </summary>
    public enum ShareOptionMask
    {
        AccessShareDetail = 1,
        DownloadShareContent = 2,
        PrintShareContent = 4
    }
}
