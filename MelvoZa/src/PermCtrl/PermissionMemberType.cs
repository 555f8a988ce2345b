namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// The kind of member of a permission on a named object.
    /// </summary>
    public enum PermissionMemberType
    {
        User = 1,
        Group = 8
    }
}
