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

        /// <summary>
        /// The same codes under the names the website's list handlers use: success, a missing or bad argument, an inner failure.
        /// </summary>
        public const int DErr_Ok = Success;
        public const int DErr_InvalidArgs = (int)EDocErrorCode.InvalidArgument;
        public const int DErr_Inner = Exception;
    }
}
