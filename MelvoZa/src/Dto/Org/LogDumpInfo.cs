using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A dump of a user's client log, kept as a file in the shared storage.
    /// </summary>
    public class LogDumpInfo
    {
        public string LogDumpId { get; set; }

        public string UserName { get; set; }

        public string UserAccount { get; set; }

        public DateTime LogDumpCreateTime { get; set; }

        public int LogDumType { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
