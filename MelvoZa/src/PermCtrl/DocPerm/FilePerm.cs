namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A user's permission on a folder or file as the folder tree reads it: none, the read bit (PERM_DOC_READ), or not
    /// worked out (the tree was asked not to).
    /// </summary>
    public enum FilePerm
    {
        DPERM_FILE_NONE = 0,
        DPERM_FILE_READ = DocPermission.PERM_DOC_READ,
        DPERM_FILE_UNKNOWN = -2
    }
}
