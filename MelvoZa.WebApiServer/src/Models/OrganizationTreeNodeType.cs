namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// The kind of a node of the organisation tree: the numbers of OrganizationType, and the virtual nodes that repeat
    /// a position (and what lies under it) elsewhere in the tree.
    /// </summary>
    public enum OrganizationTreeNodeType
    {
        User = 1,
        Department = 2,
        Position = 4,
        Group = 8,
        ManagerPosition = 16,
        Company = 32,
        VirtualPosition = 64,
        VirtualPositionChildDepartment = 128,
        VirtualPositionChildPosition = 256
    }
}
