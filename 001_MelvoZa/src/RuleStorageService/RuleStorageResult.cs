namespace MelvoZa.RuleStorageService
{
    /// <summary>
    /// The storage a rule chose for a file version.
    /// </summary>
    public class RuleStorageResult
    {
    }
}
