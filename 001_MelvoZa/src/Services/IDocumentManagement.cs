namespace MelvoZa.Services
{
    /// <summary>
    /// Folders, files and their versions as the website reads them.
    /// </summary>
    public interface IDocumentManagement
    {
    }
}
