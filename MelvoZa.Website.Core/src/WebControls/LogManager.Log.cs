using System;
using ProgramLog = MelvoZa.Package.Log.LogManager;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The program log: the files of this namespace write it as LogManager.Error, Info and Debug, and that name
    /// finds this class before MelvoZa.Package.Log.LogManager, so these hand on to it.
    /// </summary>
    public partial class LogManager
    {
        public static void Info(string message) => ProgramLog.Info(message);

        public static void Info(string title, string message, Exception exception = null) => ProgramLog.Info(title, message, exception);

        public static void Debug(string message) => ProgramLog.Debug(message);

        public static void Debug(string title, string message, Exception exception = null) => ProgramLog.Debug(title, message, exception);

        public static void Error(string message) => ProgramLog.Error(message);

        public static void Error(string title, string message, object detail = null) => ProgramLog.Error(title, message, detail);
    }
}
