namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One position of an export sheet.
    /// </summary>
    public class PositionImportInfo
    {
        public string ID { get; set; }
        public string PositionName { get; set; }
        public string PositionCode { get; set; }
        public string ParentCode { get; set; }
        public string Remark { get; set; }
        public ImportExportResult Result { get; set; }
        public string Message { get; set; }
    }
}
