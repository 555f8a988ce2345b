using System;
using System.IO;

namespace MelvoZa.Package.Log
{
    /// <summary>
    /// A log of text files in a folder, one file a day (yyyy-MM-dd.log), each line with its time.
    /// </summary>
    public class DailyTextFileLog : ILog
    {
        private static readonly object locker = new object();
        private readonly string folder;

        public DailyTextFileLog(string folder)
        {
            this.folder = folder;
        }

        public void Info(string message)
        {
            DateTime now = DateTime.Now;
            lock (locker)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, now.ToString("yyyy-MM-dd") + ".log"), now.ToString("HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
