namespace MelvoZa.Document
{
    /// <summary>
    /// States of a file.
    /// </summary>
    public enum EDoc2FileStatus
    {
        Normal = 0,
        Uploading = 1
    }
}
