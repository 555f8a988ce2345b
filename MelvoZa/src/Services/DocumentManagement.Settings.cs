using System.Collections.Generic;
using MelvoZa.Data.DataEntities;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the system settings change in the documents (the default sizes of team and personal folders), and the
    /// log of the administrators' operations.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// Gives the new default maximum size to the team folders that still have the default stored so far (or none):
        /// a size set on a folder of its own stays.
        /// </summary>
        public int UpdateTeamFolderMaxSizeExceptSet(string token, long maxSize)
        {
            return UpdateChildFolderMaxSize(TopTeamFolderId, _instance.InstanceConfiguration.TeamContentLibDefaultSize, maxSize);
        }

        /// <summary>
        /// Gives the new default maximum size to the personal folders that still have the default stored so far (or
        /// none): a size set on a folder of its own stays.
        /// </summary>
        public int UpdatePersonFolderMaxSizeExceptSet(string token, long maxSize)
        {
            return UpdateChildFolderMaxSize(TopPersonalFolderId, _instance.InstanceConfiguration.TopPersonalMaxFolderSize, maxSize);
        }

        private int UpdateChildFolderMaxSize(int parentFolderId, long oldDefault, long maxSize)
        {
            var provider = _instance.DataProviderManager.DmsFolderDataProvider;
            foreach (DmsFolderDataEntity folder in provider.Query(f => f.ParentFolderId == parentFolderId && !f.IsDeleted && (f.FolderMaxFolderSize == oldDefault || f.FolderMaxFolderSize == 0)))
            {
                folder.FolderMaxFolderSize = maxSize;
                provider.Update(folder);
            }
            return 0;
        }

        /// <summary>
        /// Adds the file type of the extension, or changes it when it stands.
        /// </summary>
        public int SetFileType(string token, string extensionName, string iconTypeName, bool isCustomIconType, string remark, string contentType, bool canExtEdit, bool canLocalPreview)
        {
            var provider = _instance.DataProviderManager.DmsFileTypeDataProvider;
            DmsFileTypeDataEntity fileType = provider.SelectByPrimaryKeys(extensionName);
            bool isNew = fileType == null;
            fileType = fileType ?? new DmsFileTypeDataEntity { ExtensionName = extensionName };
            fileType.IconType = iconTypeName;
            fileType.CustomIcon = isCustomIconType;
            fileType.Remark = remark;
            fileType.ContentType = contentType;
            fileType.CanExtEdit = canExtEdit;
            fileType.CanLocalPreview = canLocalPreview;
            if (isNew)
            {
                provider.Insert(fileType);
            }
            else
            {
                provider.Update(fileType);
            }
            return 0;
        }

        /// <summary>
        /// Deletes the file type of the extension (Unsuccessful when there is none).
        /// </summary>
        public int DeleteFileType(string token, string extName)
        {
            return _instance.DataProviderManager.DmsFileTypeDataProvider.DeleteByPrimaryKeys(extName) > 0 ? 0 : 1;
        }

        public void BackgroundOperationLogAddorDelete(string token, string type, string remark, string operation)
        {
            _instance.LogManagement.InsertManagerOptLog(token, type, operation, remark);
        }

        public void BackgroundOperationLogUpdate(string token, string type, object oldValue, object newValue, string remark)
        {
            _instance.LogManagement.InsertManagerOptLog(token, type, "Update", remark + " " + JsonConvert.SerializeObject(oldValue) + " -> " + JsonConvert.SerializeObject(newValue));
        }

        public void BackgroundOperationLogUpdate<T>(string token, string type, T oldValue, T newValue, string remark)
        {
            BackgroundOperationLogUpdate(token, type, (object)oldValue, (object)newValue, remark);
        }
    }
}
