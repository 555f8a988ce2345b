namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// Permission bits on a document: those the other lists check (create 4, download 32, edit 512, delete 2048, as
    /// EnumPermission and the upload and editing checks read them), sharing, outgoing publishing and deleting
    /// comments, and seeing its drafts.
    /// </summary>
    public enum DocPermMask
    {
        AddChildFolder = 4,
        DownloadFile = 32,
        UpdateFolder = 512,
        DeleteComment = 0x400,
        DeleteFolder = 2048,
        Share = 0x1000,
        DMERMS_DOC_MASK_IS_DRAFT = 0x2000,
        OutgoingPublish = 0x8000
    }
}
