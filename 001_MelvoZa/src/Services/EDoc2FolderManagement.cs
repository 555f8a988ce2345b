using System;
using MelvoZa.Document;
using System.Collections.Generic;
using MelvoZa.Common;

namespace MelvoZa.Services
{
    public class EDoc2FolderManagement : EDoc2ServiceBase, IEDoc2FolderManagement, IBaseManagement
    {
        public int GetVersionStrategy(string folderPath, out IVersionStrategy versionStrategy)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The names of the folders of a path of folder ids ("1\5\9"), joined by '\'.
        /// </summary>
        public int GetFolderNamePath(string folderPath, out string namePath)
        {
            var names = new List<string>();
            foreach (string id in folderPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                IEDoc2Folder folder;
                _instance.DocumentManagement.GetFolderById(Convert.ToInt32(id), out folder);
                if (folder != null)
                {
                    names.Add(folder.FolderName);
                }
            }
            namePath = string.Join("\\", names);
            return (int)EDocErrorCode.Success;
        }

        public int CalculatePermission(string token, int folderId, out int permission)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The metadata types bound to the folder. No metadata type is bound to folders yet (metadata binding is
        /// not part of the folders), so the list stays as given.
        /// </summary>
        public int GetFolderMetaTypesAndValues(int folderId, int objType, ref List<MelvoZa.MetaData.IEDoc2MetaObjType> metaObjTypes, bool withValues, ref bool updateFolderStrategy)
        {
            return _instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
        }

        public int UpdateFolderOfflinePermission(string token, int folderId, int offlineState)
        {
            throw new NotImplementedException();
        }
    }
}
