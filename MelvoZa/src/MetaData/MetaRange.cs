namespace MelvoZa.MetaData
{
    /// <summary>
    /// The objects a metadata type serves; All selects every type.
    /// </summary>
    public enum MetaRange
    {
        File = 1,
        Folder = 2,
        All = 128
    }
}
