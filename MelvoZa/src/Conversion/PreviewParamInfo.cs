namespace MelvoZa.Conversion
{
    /// <summary>
    /// What a preview request asks for: the file or version, the user and the client platform.
    /// </summary>
    public class PreviewParamInfo
    {
        public string Token { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int AtFileVerId { get; set; }

        public int BrowserPlatform { get; set; }

        /// <summary>
        /// The publish code of a published file's preview.
        /// </summary>
        public string Code { get; set; }

        public string ShareCode { get; set; }

        /// <summary>
        /// The message whose attachment is previewed.
        /// </summary>
        public int MsgId { get; set; }

        /// <summary>
        /// The extensions (comma separated, with their dot) that are shown as they are, unconverted.
        /// </summary>
        public string NotConvertExtNames { get; set; }

        public bool IsNotConvert { get; set; }
    }
}
