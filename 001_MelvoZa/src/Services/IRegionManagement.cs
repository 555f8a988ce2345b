namespace MelvoZa.Services
{
    /// <summary>
    /// Regions (sites) of the installation.
    /// </summary>
    public interface IRegionManagement
    {
    }
}
