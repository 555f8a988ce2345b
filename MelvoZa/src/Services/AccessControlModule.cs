using System;
using System.Collections.Generic;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    public class AccessControlModule : EDoc2ServiceBase, IAccessControlModule, IBaseManagement
    {
        public int SetSpecifiedPermissions(string objectType, List<PermissionEntry> permissions)
        {
            throw new NotImplementedException();
        }
    }
}
