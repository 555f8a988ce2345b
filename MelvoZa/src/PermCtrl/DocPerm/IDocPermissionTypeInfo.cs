namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A permission type (read, write, manage ...) as the permission dialogs list it: its mask (Index), order and level.
    /// </summary>
    public class IDocPermissionTypeInfo
    {
        public int Index { get; set; }

        public int SortOrder { get; set; }

        public string Name { get; set; }

        public int Level { get; set; }
    }
}
