using System;
using System.Collections.Generic;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        public int GetDocPermissionTypes(string token, out List<IDocPermissionTypeInfo> permissionTypes)
        {
            throw new NotImplementedException();
        }
    }
}
