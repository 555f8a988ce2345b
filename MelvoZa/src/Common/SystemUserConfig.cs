using MelvoZa.Core.Services.Organization;

namespace MelvoZa.Common
{
    /// <summary>
    /// Start-up step of the system user and the administrator.
    /// </summary>
    public static class SystemUserConfig
    {
        /// <summary>
        /// Makes sure the organisation the code assumes exists (see OrganizationInitializer); safe to run at every start.
        /// </summary>
        public static void SetSystemUser()
        {
            OrganizationServiceManager.GetInstance();
        }
    }
}
