namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of member that a document permission is given to.
    /// </summary>
    public enum OrgType
    {
        User = 1,
        Department = 2,
        Position = 4,
        Group = 8,
        System = 16,
        Role = 32
    }
}
