using System;

namespace MelvoZa.Services
{
    public partial class SystemManagement
    {
        public int GetUserFuncPerm(string token, int functionId, out int perm)
        {
            throw new NotImplementedException();
        }
    }
}
