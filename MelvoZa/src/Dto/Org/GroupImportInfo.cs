namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One group row of an import sheet, with the result of its import.
    /// </summary>
    public class GroupImportInfo
    {
        public string GroupName { get; set; }
        public string GroupCode { get; set; }
        public string Remark { get; set; }
        public ImportExportResult Result { get; set; }
        public string Message { get; set; }
    }
}
