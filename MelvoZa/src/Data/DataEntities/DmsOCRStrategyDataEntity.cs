using MelvoZa.OCR;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The OCR strategies of folders (table DmsOCRStrategy).
    /// </summary>
    public class DmsOCRStrategyDataEntity : EDoc2OCRStrategy
    {
    }
}
