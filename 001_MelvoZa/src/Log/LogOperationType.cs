namespace MelvoZa.Log
{
    /// <summary>
    /// The operation types (OptType) that the operations write to the operation log.
    /// </summary>
    public enum LogOperationType
    {
        FileUpload = 302,
        Login = 314,
        FileDelete = 316,
        FileDownload = 402
    }

    /// <summary>
    /// The result of a sign-in (LoginResult).
    /// </summary>
    public enum LogLoginResult
    {
        Success = 0,
        PasswordWrong = 1
    }
}
