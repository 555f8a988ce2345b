namespace MelvoZa.Form.Core.Service
{
    /// <summary>
    /// The data service of the form templates' resource files.
    /// </summary>
    public class FileResourcesDetailService : IFileResourcesDetailService
    {
    }
}
