namespace MelvoZa.Log
{
    /// <summary>
    /// The operation types (OptType) that the operations write to the operation log (the upload and download
    /// statistics count 301 and 314).
    /// </summary>
    public enum LogOperationType
    {
        FileUpload = 301,
        FilePreview = 306,
        FileDownload = 314,
        FileDelete = 316,
        Login = 340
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
