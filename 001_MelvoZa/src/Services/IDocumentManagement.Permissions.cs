using System.Collections.Generic;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetDocPermissionTypes(string token, out List<IDocPermissionTypeInfo> permissionTypes);
    }
}
