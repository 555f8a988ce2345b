namespace MelvoZa.Document
{
    /// <summary>
    /// An attachment file (AttachId, Edoc2File) of a file, of a kind (AttachType): the name of its attachment type in
    /// each language.
    /// </summary>
    public class IEDoc2FileAttach
    {
        public int AttachId { get; set; }

        public IEDoc2File Edoc2File { get; set; }

        public int AttachType { get; set; }

        public string AttachTypeZhcn { get; set; }

        public string AttachTypeZhtw { get; set; }

        public string AttachTypeEn { get; set; }

        public string AttachTypeJa { get; set; }
    }
}
