using System.Collections.Generic;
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

        DepartmentInfo GetTopDepartment(string token);

        DepartmentInfo GetDepartmentById(string departmentId);

        DepartmentInfo GetDepartmentByIdentityId(int identityId);

        DepartmentInfo GetDepartmentByCode(string code);

        /// <summary>
        /// The departments right below the parent, in their order.
        /// </summary>
        List<DepartmentInfo> GetChildDepartments(string parentId);

        List<DepartmentInfo> GetChildDepartments(string parentId, string token);

        /// <summary>
        /// The ids of the department and of all the departments below it.
        /// </summary>
        List<string> GetDepartmentIdsWithChildren(string departmentId);

        List<DepartmentInfo> SearchByName(string name);

        List<DepartmentInfo> SearchByName(string name, int count);

        /// <summary>
        /// Makes a department and its manager position.
        /// </summary>
        DepartmentInfo Create(string operatorId, DepartmentCreateInfo info);

        DepartmentInfo GetParentDepartmentByIdentityId(int identityId);

        DepartmentInfo Create(string operatorId, string parentId, DepartmentCreateInfo info);

        void ChangeInfo(string departmentId, string name, string code, string remark, int sort);

        void Move(string departmentId, string newParentId);

        void Delete(string departmentId);

        /// <summary>
        /// The department and all below it, parents first, as rows of the department sheet.
        /// </summary>
        IList<DepartmentImportInfo> ExportDepartments(string departmentId);

        /// <summary>
        /// Makes or changes (by code) the departments of the sheet, each row on its own.
        /// </summary>
        IList<DepartmentImportInfo> ImportDepartments(string operatorId, IList<DepartmentImportInfo> departments);

        void DeleteDepartmentById(string operatorId, string departmentId);

        void MoveUp(string operatorId, string departmentId);

        void MoveDown(string operatorId, string departmentId);
    }
}
