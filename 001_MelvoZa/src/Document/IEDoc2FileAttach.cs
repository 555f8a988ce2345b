namespace MelvoZa.Document
{
    /// <summary>
    /// A file attached to another file, with the name of its kind of attachment in each language.
    /// </summary>
    public class IEDoc2FileAttach
    {
        public IEDoc2File Edoc2File { get; set; }

        public int AttachType { get; set; }

        public string AttachTypeZhcn { get; set; }

        public string AttachTypeZhtw { get; set; }

        public string AttachTypeEn { get; set; }

        public string AttachTypeJa { get; set; }
    }
}
