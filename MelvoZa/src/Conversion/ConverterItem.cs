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
    
        /// <summary>
        /// The converter's name, as the conversion service and a conversion's ConversionType name it.
        /// </summary>
        public string Type { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string DefaultExts { get; set; }

        /// <summary>
        /// The viewer (page controller) that shows its output.
        /// </summary>
        public string PreviewCtrlUri { get; set; }

        /// <summary>
        /// A browser plug-in shows the file itself: no conversion.
        /// </summary>
        public bool IsPlugin { get; set; }

        /// <summary>
        /// The licence module the converter needs (none when empty).
        /// </summary>
        public string RequiredLicMdlName { get; set; }

        public System.Collections.Generic.List<ExtraAttribute> ExtraAttributes { get; set; } = new System.Collections.Generic.List<ExtraAttribute>();
    }

    /// <summary>
    /// A further setting of a converter.
    /// </summary>
    public class ExtraAttribute
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
