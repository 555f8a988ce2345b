// Stand-in for MagicOnion's IMagicOnionLogger: the logging hooks the server calls around each method invoke.
using System;

namespace MagicOnion.Server
{
    public interface IMagicOnionLogger
    {
        void BeginInvokeMethod(string methodPath);

        void EndInvokeMethod(string methodPath, double elapsedMilliseconds, bool isErrorOrInterrupted);

        void Error(Exception exception, string methodPath);
    }
}
