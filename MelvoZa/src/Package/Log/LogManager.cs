using System;
using log4net;

namespace MelvoZa.Package.Log
{
    /// <summary>
    /// Writes the program's log through the log4net repository "log4net.org" that Program.Main configures.
    /// </summary>
    public static class LogManager
    {
        public const string RepositoryName = "log4net.org";

        private static log4net.ILog Logger
        {
            get
            {
                try
                {
                    return log4net.LogManager.GetLogger(RepositoryName, "MelvoZa");
                }
                catch (log4net.Core.LogException)
                {
                    return log4net.LogManager.GetLogger(typeof(LogManager));
                }
            }
        }

        public static void Info(string message)
        {
            Logger.Info(message);
        }

        public static void Info(string title, string message, Exception exception = null)
        {
            Logger.Info(title + " " + message, exception);
        }

        public static void Debug(string message)
        {
            Logger.Debug(message);
        }

        public static void Debug(string title, string message, Exception exception = null)
        {
            Logger.Debug(title + " " + message, exception);
        }

        public static void Error(string message)
        {
            Logger.Error(message);
        }

        /// <summary>
        /// The detail is an exception, or a text that is logged after the message.
        /// </summary>
        public static void Error(string title, string message, object detail = null)
        {
            Exception exception = detail as Exception;
            string text = exception == null && detail != null ? title + " " + message + " " + detail : title + " " + message;
            Logger.Error(text, exception);
        }
    }
}
