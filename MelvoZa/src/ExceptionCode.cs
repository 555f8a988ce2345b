namespace MelvoZa
{
    /// <summary>
    /// Result codes of the managements.
    /// </summary>
    public static class ExceptionCode
    {
        public const int NoError = Common.ErrorCode.Success;
    }
}
