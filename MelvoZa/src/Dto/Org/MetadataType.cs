namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of object metadata is kept on.
    /// </summary>
    public enum MetadataType
    {
        User = 0,
        Position = 1,
        类型实例 = 2
    }
}
