namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// The sign-in log of the WeChat and DingTalk controllers.
    /// </summary>
    public static class Helper
    {
        public static void WriteLog(string message)
        {
            Common.WebUtilities.Logger.Error(message);
        }

        public static void WriteLoginfo(string message)
        {
            Common.WebUtilities.Logger.Info(message);
        }
    }
}
