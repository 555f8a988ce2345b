using System.IO;
using MelvoZa.Region;
using MelvoZa.Website.Core.Model.VDriveModels.Document;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// What the virtual-drive client reads of the system: the disk space of the storage.
    /// </summary>
    public partial class SystemManager
    {
        /// <summary>
        /// The free space of the disk that holds the local storage root: what a user may still fill and all that is
        /// free. The token is the caller's.
        /// </summary>
        public static DiskResultInfo GetResultInfo(string token)
        {
            var drive = new DriveInfo(Path.GetPathRoot(RegionConfig.GetLocalRootPath()));
            return new DiskResultInfo { AvailableFreeSpace = drive.AvailableFreeSpace, TotalFreeSpace = drive.TotalFreeSpace, ResultCode = 0 };
        }
    }
}
