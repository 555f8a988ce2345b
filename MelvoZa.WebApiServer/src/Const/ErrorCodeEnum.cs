namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// Result codes the website's JSON answers carry in "result".
    /// </summary>
    public enum ErrorCodeEnum
    {
        OK = 0,
        CommonException = 1,
        ConditionCheckFailed = 7
    }
}
