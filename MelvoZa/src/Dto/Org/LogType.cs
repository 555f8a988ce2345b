namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kinds of log that the administration can clear.
    /// </summary>
    public enum LogType
    {
        登录日志 = 1,
        操作日志 = 2
    }
}
