namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of organisation member a permission or function right is given to.
    /// </summary>
    public enum MemberType
    {
        User = 1,
        Department = 2,
        Position = 4,
        Group = 8,
        Everyone = 16,
        Role = 32
    }
}
