namespace MelvoZa.Document
{
    /// <summary>
    /// The bits of a paged folder load (beside those of EDoc2LoadType) that ask for its folders, its files or both;
    /// with neither, the page holds its files.
    /// </summary>
    public enum LoadType
    {
        OnlyFolder = 32,
        OnlyFile = 64
    }
}
