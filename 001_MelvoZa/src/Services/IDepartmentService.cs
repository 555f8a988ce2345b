using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The departments of the organisation.
    /// </summary>
    public interface IDepartmentService
    {
        /// <summary>
        /// The department with no parent.
        /// </summary>
        DepartmentInfo GetTopDepartment();

        /// <summary>
        /// Makes a department and its manager position.
        /// </summary>
        DepartmentInfo Create(string operatorId, DepartmentCreateInfo info);

        DepartmentInfo GetParentDepartmentByIdentityId(int identityId);
    }
}
