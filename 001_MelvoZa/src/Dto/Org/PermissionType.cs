namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Kinds of organisation object a permission is set on.
    /// </summary>
    public enum PermissionType
    {
    }
}
