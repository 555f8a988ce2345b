namespace MelvoZa.Document
{
    /// <summary>
    /// A watermark set on a folder.
    /// </summary>
    public class EDoc2FolderWatermark
    {
    }
}
