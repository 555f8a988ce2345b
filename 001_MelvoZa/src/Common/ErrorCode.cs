namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the document calls as numbers.
    /// </summary>
    public static class ErrorCode
    {
        public const int Success = 0;

        /// <summary>
        /// The call failed on an exception.
        /// </summary>
        public const int Exception = -1;
    }
}
