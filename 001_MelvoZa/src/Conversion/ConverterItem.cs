namespace MelvoZa.Conversion
{
    /// <summary>
    /// The conversion settings of one kind of preview.
    /// </summary>
    public class ConverterItem
    {
        public int Id { get; set; }

        public bool Enabled { get; set; }

        public bool H5Enabled { get; set; }

        public bool APPEnabled { get; set; }

        public bool OnlineEditing { get; set; }

        public bool CollaborativeEditing { get; set; }

        /// <summary>
        /// The extensions (with their dot, comma separated) the converter takes.
        /// </summary>
        public string SupportExts { get; set; }
    }
}
