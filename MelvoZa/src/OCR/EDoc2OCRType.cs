using System.ComponentModel.DataAnnotations;

namespace MelvoZa.OCR
{
    /// <summary>
    /// A kind of document that OCR recognises: its name, the metadata type its fields fill, its field and image
    /// configurations (JSON) and its state (1 not configured, 2 configured).
    /// </summary>
    public class EDoc2OCRType
    {
        [Key]
        public int TypeId { get; set; }

        public string TypeName { get; set; }

        public string MetaTypeId { get; set; }

        [StringLength(20000)]
        public string TypeConfig { get; set; }

        [StringLength(20000)]
        public string ImageConfig { get; set; }

        public int TypeState { get; set; }
    }
}
