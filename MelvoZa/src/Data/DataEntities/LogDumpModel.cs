using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A dump of a user's client log, kept as a file in the shared storage (table LogDumpModel).
    /// </summary>
    public class LogDumpModel
    {
        [Key]
        public string LogDumpId { get; set; }

        public string UserId { get; set; }

        public int ClientType { get; set; }

        public int LogDumType { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public DateTime LogDumpCreateTime { get; set; }
    }
}
