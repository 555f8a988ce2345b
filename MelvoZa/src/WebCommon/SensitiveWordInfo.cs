namespace MelvoZa.WebCommon
{
    /// <summary>
    /// An entry of sensitive words as the filter pages show and send it: the words, comma-separated.
    /// </summary>
    public class SensitiveWordInfo
    {
        public int AutoId { get; set; }

        public string KeywordStr { get; set; }

        public bool MatchFileContent { get; set; }

        public bool MatchFileName { get; set; }
    }
}
