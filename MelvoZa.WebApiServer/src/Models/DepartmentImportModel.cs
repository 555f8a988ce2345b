using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// One department row of the department import sheet, with the result of its import.
    /// </summary>
    public class DepartmentImportModel
    {
        public string name { get; set; }
        public string code { get; set; }
        public string parentCode { get; set; }
        public string managerPositionName { get; set; }
        public string managerPositionCode { get; set; }
        public string remark { get; set; }
        public ImportExportResult importResult { get; set; }
        public string importMessage { get; set; }
    }
}
