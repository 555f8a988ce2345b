using System;
using MelvoZa.Api.Configuration;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Makes the organisation the code assumes, each part only if it is missing: the top department and top
    /// position, the "system" user, the administrator (account and password from settings "Admin:Account" and
    /// "Admin:Password", role SystemAdministrator), the system administrators' group with the administrator in it,
    /// the Everyone group, and the functions of the administration. On an empty database the system user gets number 1 and the administrator number 2.
    /// </summary>
    public static class OrganizationInitializer
    {
        /// <summary>
        /// The id of the system user (the code passes "system" as the operator of its own changes).
        /// </summary>
        public const string SystemUserId = "system";

        /// <summary>
        /// The id of the administrator, as the code names it.
        /// </summary>
        public const string AdministratorId = "90eb0c6350ce4284828e633304decc01";

        /// <summary>
        /// The id of the system administrators' group, as the code names it.
        /// </summary>
        public const string SystemAdministratorGroupId = "551d47e8c4e344b3a1afbb3cf6019e98";

        public static void Initialize(OrganizationServiceManager manager)
        {
            var dataProviders = manager.DataProviderManager;
            var departmentService = (DepartmentService)manager.DepartmentService;
            var positionService = (PositionService)manager.PositionService;
            var userService = (UserService)manager.UserService;
            var groupService = (GroupService)manager.GroupService;

            DepartmentInfo topDepartment = departmentService.GetTopDepartment();
            PositionInfo topPosition = positionService.GetTopPosition();
            if (topDepartment == null)
            {
                topDepartment = departmentService.CreateDepartment(Guid.NewGuid().ToString("N"), string.Empty, SystemUserId, new DepartmentCreateInfo { Name = "MelvoZa" });
                LogManager.Info("Organization", "top department created");
            }
            if (topPosition == null)
            {
                topPosition = positionService.CreatePosition(Guid.NewGuid().ToString("N"), topDepartment.ID, SystemUserId, new PositionCreateInfo { Name = "MelvoZa", ParentId = string.Empty });
                LogManager.Info("Organization", "top position created");
            }
            if (dataProviders.UserDataProvider.QueryCount(u => u.ID == SystemUserId) == 0)
            {
                userService.CreateUser(SystemUserId, UserRole.User, SystemUserId, new UserCreateInfo
                {
                    Account = "system",
                    Name = "system",
                    MainDid = topDepartment.ID,
                    MainPositionId = topPosition.ID
                });
                LogManager.Info("Organization", "system user created");
            }
            if (dataProviders.UserDataProvider.QueryCount(u => u.ID == AdministratorId) == 0)
            {
                string account = ConfigManager.Get("Admin:Account", "admin");
                userService.CreateUser(AdministratorId, UserRole.SystemAdministrator, SystemUserId, new UserCreateInfo
                {
                    Account = account,
                    Name = account,
                    Password = ConfigManager.Get("Admin:Password"),
                    MainDid = topDepartment.ID,
                    MainPositionId = topPosition.ID,
                    EnablePersonFolder = true
                });
                LogManager.Info("Organization", "administrator created: " + account);
            }
            if (dataProviders.GroupDataProvider.QueryCount(g => g.ID == SystemAdministratorGroupId) == 0)
            {
                groupService.CreateGroup(SystemAdministratorGroupId, SystemUserId, new GroupCreateInfo { Code = "SystemAdmin", Name = "System administrators", Remark = "System administrators" });
            }
            groupService.AddUserToGroup(SystemUserId, SystemAdministratorGroupId, AdministratorId);
            if (dataProviders.GroupDataProvider.QueryCount(g => g.Code == "Everyone") == 0)
            {
                groupService.CreateGroup(Guid.NewGuid().ToString("N"), SystemUserId, new GroupCreateInfo { Code = "Everyone", Name = "Everyone", Remark = "Every user", GroupType = GroupType.DuplicatedAll });
            }
            ((FunctionService)manager.FunctionService).InitializeFunctions();
        }
    }
}
