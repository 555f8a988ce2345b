namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Outcome of copying a stored file out (or of measuring its MD5).
    /// </summary>
    public class FADownloadResult
    {
        public bool IsSuccess { get; set; }

        public string Reason { get; set; }

        public int EDoc2ErrorCode { get; set; }

        /// <summary>
        /// The MD5 of the stored file, in lower-case hex (GetMd5CodeAsync).
        /// </summary>
        public string MD5Code { get; set; }
    }
}
