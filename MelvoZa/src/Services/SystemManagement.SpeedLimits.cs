using System.Collections.Generic;
using System.Linq;
using MelvoZa.Core.Services.Organization;
using MelvoZa.PermCtrl;

namespace MelvoZa.Services
{
    /// <summary>
    /// The upload and download speed limits of the virtual-drive client (table DmsPermissionEntry, ObjectType
    /// "speedLimit"): each entry's PermissionStr holds its DownloadLimitVal and UploadLimitVal as JSON.
    /// </summary>
    public partial class SystemManagement
    {
        public const string SpeedLimitObjectType = "speedLimit";

        /// <summary>
        /// The speed limits set on the user (its ID) and on the groups it is in.
        /// </summary>
        public List<PermissionEntry> GetUserSpeedLimitDates(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return new List<PermissionEntry>();
            }
            List<string> groupIds = OrganizationServiceManager.GetInstance().UserService.GetGroupList(userId).Select(g => g.ID).ToList();
            return _instance.DataProviderManager.DmsPermissionEntryDataProvider
                .Query(e => e.ObjectType == SpeedLimitObjectType)
                .Where(e => (e.MemberType == (int)PermissionMemberType.User && e.MemberId == userId) || (e.MemberType == (int)PermissionMemberType.Group && groupIds.Contains(e.MemberId)))
                .Select(e => new PermissionEntry
                {
                    AssignerId = e.AssignerId,
                    MemberId = e.MemberId,
                    MemberType = (PermissionMemberType)e.MemberType,
                    ObjectId = e.ObjectId,
                    ObjectType = e.ObjectType,
                    PermissionValue = e.PermissionValue,
                    PermissionStr = e.PermissionStr
                }).ToList();
        }
    }
}
