namespace MelvoZa.Document
{
    /// <summary>
    /// The conversion (preview) state of a file version.
    /// </summary>
    public class IEDoc2FileConversion
    {
    }
}
