namespace MelvoZa.Document
{
    /// <summary>
    /// An attachment file: the name of its attachment type in each language.
    /// </summary>
    public class IEDoc2FileAttach
    {
        public int AttachId { get; set; }

        public string AttachTypeZhcn { get; set; }

        public string AttachTypeZhtw { get; set; }

        public string AttachTypeEn { get; set; }

        public string AttachTypeJa { get; set; }
    }
}
