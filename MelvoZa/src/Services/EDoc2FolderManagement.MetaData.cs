using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// The metadata of folders.
    /// </summary>
    public partial class EDoc2FolderManagement
    {
        /// <summary>
        /// The types of objType bound to the folder with their values, then (unless onlySelf) those its parent
        /// folders pass on to their sub-folders (flag 4), marked as inherited (flag 64, isPrevInherit).
        /// </summary>
        public int GetFolderMetaTypesAndValues(int folderId, int objType, ref List<IEDoc2MetaObjType> metaObjTypes, bool onlySelf, ref bool isPrevInherit)
        {
            int result = _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            metaObjTypes = new List<IEDoc2MetaObjType>();
            if (folder == null)
            {
                return result == (int)EDocErrorCode.Success ? (int)EDocErrorCode.Unsuccessful : result;
            }
            _instance.EDoc2MetaDataManagement.GetMetaObjTypes(objType, folderId, ref metaObjTypes);
            if (onlySelf)
            {
                return (int)EDocErrorCode.Success;
            }
            foreach (string id in (folder.FolderPath ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Reverse())
            {
                var inherited = new List<IEDoc2MetaObjType>();
                if (int.TryParse(id, out int parentId) && parentId != folderId)
                {
                    _instance.EDoc2MetaDataManagement.GetMetaObjTypes(objType, parentId, ref inherited);
                }
                foreach (var metaObjType in inherited.Where(m => (m.ObjData & 4) == 4))
                {
                    if (metaObjTypes.All(m => m.TypeId != metaObjType.TypeId))
                    {
                        metaObjType.ObjData |= 64;
                        metaObjTypes.Add(metaObjType);
                        isPrevInherit = true;
                    }
                }
            }
            return (int)EDocErrorCode.Success;
        }

        public int CreateSysMetaData(string token, int folderId, List<IEDoc2MetaObjType> metaObjTypes, int objType, bool isUpdate)
        {
            return UpdateFolderMeta(token, folderId, metaObjTypes, objType, isUpdate);
        }

        /// <summary>
        /// Makes the given types, with their values, those of objType bound to the folder.
        /// </summary>
        public int UpdateFolderMeta(string token, int folderId, List<IEDoc2MetaObjType> metaObjTypes, int objType, bool isUpdate)
        {
            int result = _instance.DocumentManagement.GetFolderById(token, folderId, out IEDoc2Folder folder);
            if (folder == null)
            {
                return result == (int)EDocErrorCode.Success ? (int)EDocErrorCode.Unsuccessful : result;
            }
            return _instance.EDoc2MetaDataManagement.SetMetaObjTypes(objType, folderId, metaObjTypes);
        }

        public int GetParentFolder(string token, int parentFolderId, out IEDoc2Folder parentFolder)
        {
            return _instance.DocumentManagement.GetFolderById(token, parentFolderId, out parentFolder);
        }
    }
}
