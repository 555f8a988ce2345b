using System.ComponentModel.DataAnnotations;

namespace MelvoZa.OCR
{
    /// <summary>
    /// The OCR strategy of a folder: its kind (OcrType: 1 text, 2 by an OCR type), the OCR type, whether PDFs and
    /// images are recognised, and its state.
    /// </summary>
    public class EDoc2OCRStrategy
    {
        [Key]
        public int StrategyId { get; set; }

        public int FolderId { get; set; }

        public int OcrType { get; set; }

        public int OcrTypeId { get; set; }

        public bool ModePdf { get; set; }

        public bool ModeImage { get; set; }

        public int State { get; set; }
    }
}
