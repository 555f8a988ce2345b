using System;

namespace MelvoZa.Conversion
{
    /// <summary>
    /// The users' reports of a file version whose preview failed (table DmsFileConvertionReport), as the preview
    /// diagnostics list them: the last report, and whether it was handled (Status 1).
    /// </summary>
    public class IEDoc2FileConvertionReport
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string FileName { get; set; }

        public string FileExtName { get; set; }

        public string FileConverType { get; set; }

        public int FileConverState { get; set; }

        public DateTime LastReportDateTime { get; set; }

        public string LastAccount { get; set; }

        public string LastUserName { get; set; }

        public int LastReportType { get; set; }

        public string LastReportRemark { get; set; }

        public DateTime CreateDateTime { get; set; }

        public DateTime? LastProcessTime { get; set; }

        public int Status { get; set; }
    }
}
