namespace MelvoZa.Document
{
    /// <summary>
    /// The version strategy of a folder as the API returns it (see IVersionStrategy).
    /// </summary>
    public class VersionStrategy : IVersionStrategy
    {
    }
}
