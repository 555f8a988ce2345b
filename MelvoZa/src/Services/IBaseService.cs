namespace MelvoZa.Services
{
    /// <summary>
    /// Marks a service of the organisation.
    /// </summary>
    public interface IBaseService
    {
    }
}
