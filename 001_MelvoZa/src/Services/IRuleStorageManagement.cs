namespace MelvoZa.Services
{
    /// <summary>
    /// Which storage a file version goes to or is read from.
    /// </summary>
    public interface IRuleStorageManagement
    {
    }
}
