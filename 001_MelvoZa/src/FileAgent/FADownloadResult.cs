namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Outcome of copying a stored file out.
    /// </summary>
    public class FADownloadResult
    {
        public bool IsSuccess { get; set; }

        public string Reason { get; set; }

        public int EDoc2ErrorCode { get; set; }
    }
}
