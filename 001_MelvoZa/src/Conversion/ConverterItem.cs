namespace MelvoZa.Conversion
{
    /// <summary>
    /// The conversion settings of one kind of preview.
    /// </summary>
    public class ConverterItem
    {
    }
}
