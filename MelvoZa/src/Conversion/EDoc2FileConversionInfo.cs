using MelvoZa.Document;

namespace MelvoZa.Conversion
{
    /// <summary>
    /// A conversion of a file version to queue or to store.
    /// </summary>
    public class EDoc2FileConversionInfo : IEDoc2FileConversion
    {
    }
}
