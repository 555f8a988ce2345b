namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the document calls as numbers.
    /// </summary>
    public static class ErrorCode
    {
        public const int Success = 0;
        public const int Error_Success = 0;
        public const int Error_AttributeValueNotVaild = 2;
        public const int Error_PermDenied = 5;

        /// <summary>
        /// A version with the same content as the one made is already there (the version is made all the same).
        /// </summary>
        public const int Error_FileAlreadyExists = 620;

        /// <summary>
        /// The call failed on an exception.
        /// </summary>
        public const int Exception = -1;
    }
}
