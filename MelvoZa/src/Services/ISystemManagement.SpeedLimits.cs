using System.Collections.Generic;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        List<PermissionEntry> GetUserSpeedLimitDates(string userId);
    }
}
