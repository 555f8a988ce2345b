namespace MelvoZa.Services
{
    /// <summary>
    /// Storage directories and template files.
    /// </summary>
    public interface IStorageManagement
    {
    }
}
