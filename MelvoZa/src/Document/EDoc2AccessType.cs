namespace MelvoZa.Document
{
    /// <summary>
    /// The kinds of document object a row of a list stands for.
    /// </summary>
    public enum EDoc2AccessType
    {
        Folder = 1,
        File = 2
    }
}
