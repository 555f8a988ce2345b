/*
 * Holds one public UploadId field, left null by the empty constructor.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Transfer
{
    public class UserTask
    {
        public UserTask()
        {
        }

        public string UploadId;
    }
}
