using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// The result of a scan engine for a file version: Status 1 when the file did not pass (it is isolated), 0 when
    /// it passed; Reason says why.
    /// </summary>
    public class AntivirusResult
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public int Status { get; set; }

        public string Reason { get; set; }

        public DateTime FileCheckTime { get; set; }

        public int FileCreateoperator { get; set; }

        public DateTime FileCreatetime { get; set; }

        public string FileNamepath { get; set; }
    }
}
