using MelvoZa.Api.Services.Organization;
using MelvoZa.Data;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// Creates the organisation services of the "default" instance once. Its first use also makes sure the
    /// organisation the code assumes (top department and position, the system user, the administrator, the
    /// system administrators' group and Everyone) exists.
    /// </summary>
    public class OrganizationServiceManager
    {
        private static readonly object locker = new object();
        private static OrganizationServiceManager instance;

        private OrganizationServiceManager()
        {
            IEDoc2Instance edoc2Instance;
            EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out edoc2Instance);
            Instance = edoc2Instance;
            DataProviderManager = edoc2Instance.DataProviderManager;
            UserService = new UserService(this);
            AuthenticationService = new AuthenticationService(this);
            GroupService = new GroupService(this);
            PermissionService = new PermissionService(this);
            FunctionService = new FunctionService(this);
            MetadataService = new MetadataService(this);
            SignInLogService = new SignInLogService(this);
            GridViewService = new GridViewService(this);
            OrganizationService = new OrganizationService(this);
            AutomaticStatisticsLoginService = new AutomaticStatisticsLoginService(this);
            DepartmentService = new DepartmentService(this);
            PositionService = new PositionService(this);
        }

        public static OrganizationServiceManager GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        var manager = new OrganizationServiceManager();
                        OrganizationInitializer.Initialize(manager);
                        instance = manager;
                    }
                }
            }
            return instance;
        }

        public IEDoc2Instance Instance { get; private set; }

        public DataProviderManager DataProviderManager { get; private set; }

        public IUserService UserService { get; private set; }

        public IAuthenticationService AuthenticationService { get; private set; }

        public IGroupService GroupService { get; private set; }

        public IPermissionService PermissionService { get; private set; }

        public IFunctionService FunctionService { get; private set; }

        public IMetadataService MetadataService { get; private set; }

        public ISignInLogService SignInLogService { get; private set; }

        public IGridViewService GridViewService { get; private set; }

        public IOrganizationService OrganizationService { get; private set; }

        public IAutomaticStatisticsLoginService AutomaticStatisticsLoginService { get; private set; }

        public IDepartmentService DepartmentService { get; private set; }

        public IPositionService PositionService { get; private set; }

        /// <summary>
        /// The password strategy that the system settings keep.
        /// </summary>
        public PasswordStrategy PasswordStrategy
        {
            get
            {
                PasswordStrategy strategy;
                Instance.SystemManagement.GetPasswordStrategy(out strategy);
                return strategy;
            }
        }

        /// <summary>
        /// Whether lists of users are limited to the departments the user may see (setting "EnabledDepartmentFilter").
        /// </summary>
        public bool EnabledDepartmentFilter
        {
            get { return Instance.SystemManagement.GetInstanceCfgValue("EnabledDepartmentFilter", false); }
        }
    }
}
