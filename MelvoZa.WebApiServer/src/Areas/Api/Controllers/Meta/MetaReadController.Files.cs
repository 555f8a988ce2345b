using MelvoZa.Document;
using MelvoZa.Website;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Meta
{
    public partial class MetaReadController
    {
        /// <summary>
        /// The file, or null when the token's user cannot read it.
        /// </summary>
        private IEDoc2File GetFileInfoByFileId(string token, int fileId)
        {
            WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            return file;
        }
    }
}
