namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// The bits of a folder or file permission that the website reads.
    /// </summary>
    public enum DocPermission
    {
        /// <summary>
        /// The folder or file may be seen and read.
        /// </summary>
        PERM_DOC_READ = 1,

        ViewEntry = PERM_DOC_READ,

        /// <summary>
        /// Its properties (metadata) may be changed.
        /// </summary>
        ModifyProperty = 0x100,

        Share = DocPermMask.Share
    }
}
