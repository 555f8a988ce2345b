using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A report that the report service built (table DmsReport): its kind, state, who asked for it, when, and its rows
    /// as JSON. TaskId is the id its progress is asked by.
    /// </summary>
    public class DmsReportDataEntity
    {
        [Key]
        public int ReportId { get; set; }

        public string TaskId { get; set; }

        public int ReportType { get; set; }

        public int Status { get; set; }

        public int OperationId { get; set; }

        public DateTime CreateTime { get; set; }

        [StringLength(16777215)]
        public string Data { get; set; }
    }
}
