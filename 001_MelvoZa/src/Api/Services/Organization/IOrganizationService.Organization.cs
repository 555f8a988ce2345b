using System;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The number of function and organisation rights a user has.
    /// </summary>
    public partial interface IOrganizationService
    {
        int GetPermissionCountByUserIdentity(int userId);
    }
}
