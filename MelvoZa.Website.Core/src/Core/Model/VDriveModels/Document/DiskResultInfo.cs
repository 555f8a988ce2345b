/*
 * Adds available and total free space, both held as longs, to the shared result code and message.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class DiskResultInfo : ResultInfo
    {
        /// <summary>
        ///     可用空间
        /// </summary>
        public long AvailableFreeSpace { set; get; }

        /// <summary>
        ///     总空间
        /// </summary>
        public long TotalFreeSpace { set; get; }
    }
}
