namespace MelvoZa.Data
{
    /// <summary>
    /// The data providers of the document instance, one per entity.
    /// </summary>
    public class DataProviderManager
    {
    }
}
