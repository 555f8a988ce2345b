namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of object an organisation permission is set on.
    /// </summary>
    public enum PermissionType
    {
        DepartmentOrganization = 1,
        Department = 2,
        DepartmentView = 3
    }
}
