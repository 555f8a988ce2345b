namespace MelvoZa.MetaData
{
    /// <summary>
    /// An attribute value of a metadata form.
    /// </summary>
    public class EDoc2MetaValue : IEDoc2MetaValue
    {
    }
}
