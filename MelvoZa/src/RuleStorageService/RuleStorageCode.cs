namespace MelvoZa.RuleStorageService
{
    /// <summary>
    /// Outcome of a storage rule. A document error (also told as Remote) carries its own code.
    /// </summary>
    public enum RuleStorageCode
    {
        Success = 0,
        Sucess = 0,
        Ok = 0,
        Pass = 0,
        DmsError = 1,
        Remote = 1
    }
}
