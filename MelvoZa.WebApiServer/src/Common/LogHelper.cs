using System;

namespace MelvoZa.WebApiServer.Common
{
    /// <summary>
    /// Writes errors to the log of the organisation pages.
    /// </summary>
    public static class LogHelper
    {
        public static void WriteError(string message, Exception ex)
        {
            WebUtilities.Logger.Error(message, ex);
        }
    }
}
