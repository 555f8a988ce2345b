namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A kind of document permission (a bit of the permissions), as the permission pages list them.
    /// </summary>
    public interface IDocPermissionTypeInfo
    {
        int Index { get; }

        int SortOrder { get; }

        string Name { get; }

        int Level { get; }
    }
}
