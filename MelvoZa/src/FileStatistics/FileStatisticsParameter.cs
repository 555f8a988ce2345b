namespace MelvoZa.FileStatistics
{
    /// <summary>
    /// A page of the stored files of a storage area.
    /// </summary>
    public class FileStatisticsParameter
    {
        public int AreaId { get; set; }

        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public string SortOrder { get; set; }
    }
}
