using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// Whether the file of the publish has been previewed as many times as the publish allows (-1: no limit).
        /// </summary>
        public bool MorePublishPreviewTime(string publishCode, int fileId)
        {
            GetFilePublisInfoByCode(publishCode, out IEDoc2FilePublish publish);
            return publish != null && publish.Publish_PreviewTimes != -1
                && _instance.LogManagement.GetFilePublishPreviewCount(fileId, publishCode) >= publish.Publish_PreviewTimes;
        }

        /// <summary>
        /// The user's permission on an attachment: the one on the file it is attached to.
        /// </summary>
        public int CalculateAttachParentFilePermission(string token, int fileId, out int permission)
        {
            permission = 0;
            GetAttachmentMasterFileId(fileId, out int masterFileId);
            if (masterFileId == 0)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            return _instance.EDoc2FileManagement.CalculatePermission(token, masterFileId, out permission);
        }
    }
}
