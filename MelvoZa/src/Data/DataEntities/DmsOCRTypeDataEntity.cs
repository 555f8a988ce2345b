using MelvoZa.OCR;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The OCR types (table DmsOCRType).
    /// </summary>
    public class DmsOCRTypeDataEntity : EDoc2OCRType
    {
    }
}
