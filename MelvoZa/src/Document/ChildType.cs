namespace MelvoZa.Document
{
    /// <summary>
    /// What a page of a folder's children holds: its files (when nothing else is asked), its folders, or both, the
    /// folders first.
    /// </summary>
    public enum ChildType
    {
        OnlyFile = 0,
        OnlyFolder = 1,
        Both = 2
    }
}
