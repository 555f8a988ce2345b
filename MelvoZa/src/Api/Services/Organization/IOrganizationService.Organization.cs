using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The number of function and organisation rights a user has.
    /// </summary>
    public partial interface IOrganizationService
    {
        int GetPermissionCountByUserIdentity(int userId);

        /// <summary>
        /// The department or position as a tree node, with its children one level down.
        /// </summary>
        OrganizationInfo GetOrganizationInfo(string orgId, OrganizationType orgType);

        OrganizationInfo GetPositionOrganizationInfo(string positionId);

        /// <summary>
        /// The top position with the positions under it.
        /// </summary>
        OrganizationInfo GetAllPositionOrganizationInfo();

        /// <summary>
        /// The node with the user's permission on it and its children on which the user has one; null when the user
        /// has none on either.
        /// </summary>
        OrganizationInfo FiltrateAndFillByPermission(string userId, OrganizationInfo info);

        /// <summary>
        /// The top department as a tree node; with loadAll, the whole tree below it.
        /// </summary>
        OrganizationInfo GetRoot(bool loadAll);

        OrganizationInfo GetOrganizationInfo(string orgId, OrganizationType orgType, bool loadAll);
    }
}
