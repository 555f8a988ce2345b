namespace MelvoZa.Region
{
    /// <summary>
    /// A region (site) of the installation.
    /// </summary>
    public interface IEDoc2Region
    {
    }
}
