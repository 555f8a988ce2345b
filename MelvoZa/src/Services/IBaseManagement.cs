namespace MelvoZa.Services
{
    /// <summary>
    /// Marks a management of the document instance.
    /// </summary>
    public interface IBaseManagement
    {
    }
}
