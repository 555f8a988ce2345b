namespace MelvoZa.Dto
{
    /// <summary>
    /// Result codes of the document calls.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0
    }
}
