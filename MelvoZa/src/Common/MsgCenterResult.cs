namespace MelvoZa.Common
{
    /// <summary>
    /// Result codes of the function and licence checks.
    /// </summary>
    public static class MsgCenterResult
    {
        public const int OperationSuccess = 0;

        /// <summary>
        /// The licence does not allow the function.
        /// </summary>
        public const int LicenseControl = 2402;
    }
}
