using System;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// A file's properties and versions as the file handlers change and read them, and the files made from templates.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetFolderUserPermission(string token, int folderId, out int permission);

        int GetExtEditFileVer(string token, int fileId, ref int checkOutVerId, ref int fileState, ref string currentOperator, ref IEDoc2FileVer fileVer);

        int GetFileVerByFileId(int fileId, ref IEDoc2FileVer fileVer);

        int UpdateFileInfo(string token, int fileId, string fileName, string fileCode, string remark, int securityLevelId, DateTime effectiveTime, DateTime expirationTime);

        int GetProgress(string token, string taskId, out string progress);

        int GetTemplateFileVer(string fileType, ref IEDoc2FileVer fileVer);

        int CreateFileFormTemplate(int regionId, string token, int folderId, int templateFileId, string codeFuncPara, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int overlayStrategy, long fileSize, bool isSecurity, ref IEDoc2File file);

        int GetFileTempCodeGenValue(string token, int templateFileId, int fileId, string fileName, string codeFuncPara, out string codeValue);
    }
}
