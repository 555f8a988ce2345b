namespace MelvoZa.Services
{
    /// <summary>
    /// Whether a user belongs to a department.
    /// </summary>
    public partial interface IOrgnizationManagement
    {
        bool IsUserInDepartment(int userIdentityId, int departmentIdentityId, bool includeChildren);
    }
}
