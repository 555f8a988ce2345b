namespace MelvoZa.Document
{
    /// <summary>
    /// A language the installation offers.
    /// </summary>
    public interface ILanguageInfo
    {
        string Code { get; }

        string Name { get; }
    }
}
