namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of a group.
    /// </summary>
    public enum GroupType
    {
        Normal = 0,
        SecurityAdministratorGroup = 1
    }
}
