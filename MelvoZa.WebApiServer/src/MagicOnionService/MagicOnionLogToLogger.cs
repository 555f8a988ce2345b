using System;
using MagicOnion.Server;
using MelvoZa.Package.Log;

namespace MelvoZa.MagicOnionService
{
    /// <summary>
    /// Writes MagicOnion's invoke and error events to the program's log.
    /// </summary>
    public class MagicOnionLogToLogger : IMagicOnionLogger
    {
        private const string Title = "MagicOnion";

        public void BeginInvokeMethod(string methodPath)
        {
            LogManager.Debug(Title, "Begin " + methodPath);
        }

        public void EndInvokeMethod(string methodPath, double elapsedMilliseconds, bool isErrorOrInterrupted)
        {
            LogManager.Debug(Title, "End " + methodPath + " " + elapsedMilliseconds.ToString("0.###") + "ms"
                + (isErrorOrInterrupted ? " (error or interrupted)" : string.Empty));
        }

        public void Error(Exception exception, string methodPath)
        {
            LogManager.Error(Title, "Error in " + methodPath, exception);
        }
    }
}
