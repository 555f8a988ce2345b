namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the document calls as numbers.
    /// </summary>
    public static class ErrorCode
    {
        public const int Success = 0;
    }
}
