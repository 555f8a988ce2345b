using System.Collections.Generic;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    /// <summary>
    /// Permissions on named objects (forms and the like).
    /// </summary>
    public interface IAccessControlModule
    {
        int SetSpecifiedPermissions(string objectType, List<PermissionEntry> permissions);
    }
}
