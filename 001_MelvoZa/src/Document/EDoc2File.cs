namespace MelvoZa.Document
{
    /// <summary>
    /// Constants of the document store's files.
    /// </summary>
    public class EDoc2File
    {
        public enum FileTypeEnum
        {
            ShortCut = 32
        }
    }
}
