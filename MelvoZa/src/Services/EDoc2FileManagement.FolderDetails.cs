using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// The file attached as attachId, with the names of its kind of attachment; null when it is attached nowhere.
        /// </summary>
        public int getAttachByAttachId(int attachId, out IEDoc2FileAttach attach)
        {
            GetAllFileAttachDataEntityList(a => a.AttachFileId == attachId, out List<IEDoc2FileAttach> attaches);
            attach = attaches.FirstOrDefault();
            return (int)Common.EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the user's tags of that name, on every document.
        /// </summary>
        public int DelTagByUserIdTagName(int userId, string tagName)
        {
            var provider = _instance.DataProviderManager.DmsObjTagDataProvider;
            foreach (Data.DataEntities.DmsObjTagDataEntity tag in provider.Query(t => t.Creator == userId && t.TagName == tagName))
            {
                provider.Delete(tag);
            }
            return (int)Common.EDocErrorCode.Success;
        }
    }
}
