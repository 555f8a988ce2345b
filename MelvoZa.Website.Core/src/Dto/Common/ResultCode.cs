namespace MelvoZa.Dto.Common
{
    /// <summary>
    /// The result codes of the password-finding calls.
    /// </summary>
    public enum ResultCode
    {
        Success = 0,
        Default = 1,
        AccountEmpty = 2,
        AccountNotExist = 3,
        AccountLocked = 4,
        AccountInvalid = 5,
        AccountNotEmail = 6,
        NoData = 7,
        Repeat = 8,
        KeyEmpty = 9,
        KeyError = 10,
        SendEmailError = 11,
        CodeNoMatch = 12,

        /// <summary>
        /// The code the handlers answer for bad form values (as EDocErrorCode.InvalidArgument).
        /// </summary>
        InvalidParameters = 2,

        /// <summary>
        /// The code the handlers answer without a signed-in user.
        /// </summary>
        NotLogIn = 4,

        /// <summary>
        /// The codes of the online-editing and preview data calls.
        /// </summary>
        Unknown = 13,
        NotSupportPreview = 14,
        FileExtNameDenyEdit = 15,
        FileToobigDenyEdit = 16
    }
}
