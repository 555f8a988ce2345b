using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        /// <summary>
        /// Makes the file that OCR writes its result to, as CreateFile does, with no effective or expiration time.
        /// </summary>
        public int CreateFileOcr(int regionId, string token, int folderId, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int securityLevelId, long fileSize, bool isSecurity, out IEDoc2File file)
        {
            return CreateFile(regionId, token, folderId, fileName, fileRemark, fileCode, fileExtName, contentType, securityLevelId, fileSize, isSecurity, null, null, out file);
        }
    }
}
