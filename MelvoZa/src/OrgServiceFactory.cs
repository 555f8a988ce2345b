using MelvoZa.Api.Services.Organization;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The organisation services by name: those of OrganizationServiceManager.GetInstance().
    /// </summary>
    public static class OrgServiceFactory
    {
        public static IUserService UserService
        {
            get { return OrganizationServiceManager.GetInstance().UserService; }
        }

        public static IMetadataService MetadataService
        {
            get { return OrganizationServiceManager.GetInstance().MetadataService; }
        }

        public static IAuthenticationService AuthenticationService
        {
            get { return OrganizationServiceManager.GetInstance().AuthenticationService; }
        }

        public static IGroupService GroupService
        {
            get { return OrganizationServiceManager.GetInstance().GroupService; }
        }

        public static IFunctionService FunctionService
        {
            get { return OrganizationServiceManager.GetInstance().FunctionService; }
        }

        public static IDepartmentService DepartmentService
        {
            get { return OrganizationServiceManager.GetInstance().DepartmentService; }
        }

        public static IPositionService PositionService
        {
            get { return OrganizationServiceManager.GetInstance().PositionService; }
        }

        public static IOrganizationService OrganizationService
        {
            get { return OrganizationServiceManager.GetInstance().OrganizationService; }
        }
    }
}
