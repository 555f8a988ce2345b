namespace MelvoZa.Services
{
    /// <summary>
    /// Metadata types, attributes and values.
    /// </summary>
    public interface IMetaDataManagement
    {
    }
}
