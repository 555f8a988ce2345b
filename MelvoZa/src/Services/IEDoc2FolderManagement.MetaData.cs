using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FolderManagement
    {
        int GetFolderMetaTypesAndValues(int folderId, int objType, ref List<IEDoc2MetaObjType> metaObjTypes, bool onlySelf, ref bool isPrevInherit);

        int CreateSysMetaData(string token, int folderId, List<IEDoc2MetaObjType> metaObjTypes, int objType, bool isUpdate);

        int UpdateFolderMeta(string token, int folderId, List<IEDoc2MetaObjType> metaObjTypes, int objType, bool isUpdate);

        int GetParentFolder(string token, int parentFolderId, out IEDoc2Folder parentFolder);
    }
}
