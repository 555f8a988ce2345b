namespace MelvoZa.Document
{
    /// <summary>
    /// An icon the navigation of the administration can show: a system icon, or one an administrator uploaded.
    /// </summary>
    public interface INavIconType
    {
        string IconTypeName { get; }

        bool IsSystem { get; }
    }
}
