namespace MelvoZa.MetaData
{
    /// <summary>
    /// An attribute of a metadata type.
    /// </summary>
    public class IEDoc2MetaAttr
    {
    }
}
