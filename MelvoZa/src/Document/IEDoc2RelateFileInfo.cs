namespace MelvoZa.Document
{
    /// <summary>
    /// A file related to another one, and how the relation was made (RelateMode).
    /// </summary>
    public class IEDoc2RelateFileInfo
    {
        public IEDoc2File Edoc2File { get; set; }

        public int RelateMode { get; set; }
    }
}
