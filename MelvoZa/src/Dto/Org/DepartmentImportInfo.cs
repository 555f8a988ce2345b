using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One department row of an import or export sheet, with the result of its import.
    /// </summary>
    public class DepartmentImportInfo
    {
        public string ID { get; set; }
        public string ParentId { get; set; }
        public string DepartmentPath { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentCode { get; set; }
        public string ParentCode { get; set; }
        public string ManagerPositionName { get; set; }
        public string ManagerPositionCode { get; set; }
        public string Remark { get; set; }
        public ImportExportResult Result { get; set; }
        public string Message { get; set; }
    }
}
