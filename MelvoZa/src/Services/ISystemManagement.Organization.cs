using System;

namespace MelvoZa.Services
{
    /// <summary>
    /// Whether the token's user may use a function.
    /// </summary>
    public partial interface ISystemManagement
    {
        int GetUserFuncPerm(string token, int functionId, out int perm);
    }
}
