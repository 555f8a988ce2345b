namespace MelvoZa.Document
{
    /// <summary>
    /// What a folder load reads, as flags (the folder itself, its child folders, its document list, its permissions,
    /// and the hidden permissions).
    /// </summary>
    public enum EDoc2LoadType
    {
        D_LT_FOLDER_INFO = 1,
        D_LT_CHILDREN = 2,
        D_LT_DOC_LIST = 4,
        D_LT_PERMS = 8,
        D_LT_HIDDEN_PERMS = 16
    }
}
