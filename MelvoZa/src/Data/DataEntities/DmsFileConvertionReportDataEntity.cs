using System.ComponentModel.DataAnnotations;
using MelvoZa.Conversion;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The reports of a file version whose preview failed, with the values the diagnostics list.
    /// </summary>
    public class DmsFileConvertionReportDataEntity : IEDoc2FileConvertionReport
    {
        [Key]
        public int Id { get; set; }
    }
}
