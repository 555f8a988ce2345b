namespace MelvoZa.Services
{
    /// <summary>
    /// The annotations drawn on the pages of a file version.
    /// </summary>
    public interface IAnnotationManagement
    {
        object AddAnnotation(string token, string sectionJson);
    }
}
