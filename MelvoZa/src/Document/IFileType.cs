namespace MelvoZa.Document
{
    /// <summary>
    /// A registered file type (extension without the dot) and how the website treats it.
    /// </summary>
    public interface IFileType
    {
        string ExtensionName { get; }

        string IconType { get; }

        bool CustomIcon { get; }

        string Remark { get; }

        string ContentType { get; }

        bool CanExtEdit { get; }

        bool CanLocalPreview { get; }

        int State { get; }
    }
}
