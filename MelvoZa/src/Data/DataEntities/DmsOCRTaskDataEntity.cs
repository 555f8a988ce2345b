using MelvoZa.OCR;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The OCR tasks (table DmsOCRTask).
    /// </summary>
    public class DmsOCRTaskDataEntity : EDoc2OCRTaskOutModel
    {
    }
}
