using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The files of a publication as its visitors see them.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The publication of files of that code and its files (deleted ones left out) as a document list; Unsuccessful
        /// when no publication of files has that code.
        /// </summary>
        public int GetFilePublisInfoByCode(string token, string code, string argsXml, out IEDoc2FilePublish publish, out IDocListInfo docListInfo)
        {
            docListInfo = null;
            GetFilePublisInfoByCode(code, out publish);
            if (publish == null || publish.Publish_DocType == 1)
            {
                publish = null;
                return (int)EDocErrorCode.Unsuccessful;
            }
            GetPublishFilesByCode(code, out List<IEDoc2FilePublishDetail> files);
            return GetMapFiles(token, files.Select(f => f.FileId).ToArray(), 0, argsXml, out docListInfo);
        }

    }
}
