namespace MelvoZa.Services
{
    /// <summary>
    /// System settings, strategies and navigation.
    /// </summary>
    public interface ISystemManagement
    {
    }
}
