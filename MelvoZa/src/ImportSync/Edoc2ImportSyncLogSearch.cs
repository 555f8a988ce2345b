namespace MelvoZa.ImportSync
{
    /// <summary>
    /// A page of a run's logs, of all files or only those that succeeded (IsSuccess true) or failed (false).
    /// </summary>
    public class Edoc2ImportSyncLogSearch
    {
        public int TaskId { get; set; }

        public bool? IsSuccess { get; set; }

        public int PageNum { get; set; }

        public int PageSize { get; set; }
    }
}
