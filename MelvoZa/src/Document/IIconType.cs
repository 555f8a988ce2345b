namespace MelvoZa.Document
{
    /// <summary>
    /// An icon the file types can show.
    /// </summary>
    public interface IIconType
    {
        string Name { get; }
    }
}
