using MelvoZa.Common;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// The permission template the file takes: the one of its folder (EDoc2FolderManagement.GetFolderPermissionTemplate);
        /// templateId is left as it is when it has none.
        /// </summary>
        public int GetFilePermissionTemplate(int fileId, ref int templateId)
        {
            _instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
            return file == null ? EDoc2WebCode.DS_FileNotFound : _instance.EDoc2FolderManagement.GetFolderPermissionTemplate(null, file.ParentFolderId, ref templateId);
        }
    }
}
