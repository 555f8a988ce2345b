using System;

namespace MelvoZa.Core.Services.Organization
{
    public partial class OrganizationService
    {
        public int GetPermissionCountByUserIdentity(int userId)
        {
            throw new NotImplementedException();
        }
    }
}
