namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Gives the text of a string resource in one language.
    /// </summary>
    public interface IStringResouceProvider
    {
        string GetString(string name);
    }
}
