namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// Permission bits on a document beyond the common ones: seeing its drafts.
    /// </summary>
    public enum DocPermMask
    {
        DMERMS_DOC_MASK_IS_DRAFT = 0x2000
    }
}
