/*
 * Wraps a FileVersionStrategy with the shared result code and message.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Version
{
    public class VersionStrategyResult : ResultInfo
    {
        public FileVersionStrategy ReturnValue { set; get; }
    }
}
