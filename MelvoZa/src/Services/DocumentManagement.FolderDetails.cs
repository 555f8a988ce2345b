using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.CustomEvent;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Message;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        public int GetAllOwnerCreateItems(string token, int pageNum, int pageSize, string fileName, DateTime startTime, DateTime endTime, out int totalCount, out List<IEDoc2File> files, out List<IEDoc2Folder> folders)
        {
            return GetAllOwnerCreateItems(token, pageNum, pageSize, fileName, startTime, endTime, null, false, out totalCount, out files, out folders);
        }

        /// <summary>
        /// One page (pageNum from 1) of the folders and files, not deleted, that the signed-in user created between the
        /// times, whose name holds fileName (any for none): the folders come first, each kind sorted by its name, or by
        /// its creation or modification time when sortField names it ("createTime", "modifyTime").
        /// </summary>
        public int GetAllOwnerCreateItems(string token, int pageNum, int pageSize, string fileName, DateTime startTime, DateTime endTime, string sortField, bool sortDesc, out int totalCount, out List<IEDoc2File> files, out List<IEDoc2Folder> folders)
        {
            totalCount = 0;
            files = new List<IEDoc2File>();
            folders = new List<IEDoc2Folder>();
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            string name = fileName ?? string.Empty;
            var items = new List<(DmsFolderDataEntity Folder, DmsFileDataEntity File, string Name, DateTime Created, DateTime Modified)>();
            items.AddRange(_instance.DataProviderManager.DmsFolderDataProvider.Query(f => f.FolderCreateOperator == userId && !f.IsDeleted && f.FolderCreateTime >= startTime && f.FolderCreateTime <= endTime)
                .Where(f => f.FolderName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(f => (f, (DmsFileDataEntity)null, f.FolderName, f.FolderCreateTime, f.FolderModifyTime)));
            items.AddRange(_instance.DataProviderManager.DmsFileDataProvider.Query(f => f.FileCreateOperator == userId && !f.IsDeleted && f.FileCreateTime >= startTime && f.FileCreateTime <= endTime)
                .Where(f => f.FileName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(f => ((DmsFolderDataEntity)null, f, f.FileName, f.FileCreateTime, f.FileModifyTime)));
            Func<(DmsFolderDataEntity Folder, DmsFileDataEntity File, string Name, DateTime Created, DateTime Modified), object> key =
                i => sortField == "createTime" ? i.Created : sortField == "modifyTime" ? (object)i.Modified : i.Name;
            var ordered = items.OrderBy(i => i.Folder == null);
            ordered = sortDesc ? ordered.ThenByDescending(key) : ordered.ThenBy(key);
            totalCount = items.Count;
            foreach (var item in pageSize > 0 ? ordered.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize) : ordered)
            {
                if (item.Folder != null)
                {
                    folders.Add(ToFolder(item.Folder));
                }
                else
                {
                    files.Add(ToFile(item.File));
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The folders at the top of the company folder.
        /// </summary>
        public int GetTopLevelFolderList(string token, out List<IEDoc2Folder> list)
        {
            return GetChildFolderList(token, TopPublicFolderId, out list);
        }

        /// <summary>
        /// Deletes a folder at the top of the company folder into the recycle bin; Unsuccessful for another folder.
        /// </summary>
        public int DeleteTopLevelFolder(string token, int folderId)
        {
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null || folder.ParentFolderId != TopPublicFolderId)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            return DeleteAsync(token, new[] { folderId }, null, true, out string taskId);
        }

        /// <summary>
        /// Creates a file without content (a shortcut's file) in the folder in the operator's name, with its first
        /// version: DS_FolderNotFound, DS_FileNameFormatError, or DS_FileNameIsAlreadyExistsInThisFolder when another
        /// file there has the name.
        /// </summary>
        public int CreateFile(int currentVerNo, int operatorId, string operatorName, int parentFolderId, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int securityLevelId, long fileSize, bool isNeedWf, int fileType, DateTime createTime, out IEDoc2File file, out long fileLastVerId)
        {
            file = null;
            fileLastVerId = 0;
            DmsFolderDataEntity folder = GetFolderEntity(parentFolderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(InvalidNameChars) >= 0)
            {
                return EDoc2WebCode.DS_FileNameFormatError;
            }
            if (FileNamed(parentFolderId, fileName, 0) != null)
            {
                return EDoc2WebCode.DS_FileNameIsAlreadyExistsInThisFolder;
            }
            var entity = new DmsFileDataEntity
            {
                FileName = fileName,
                FileExtName = fileExtName,
                FilePath = folder.FolderPath,
                ParentFolderId = parentFolderId,
                FileState = (int)EDoc2FileStatus.Normal,
                FileRemark = fileRemark,
                FileCreateTime = createTime,
                FileCreateOperator = operatorId,
                FileModifyTime = createTime,
                FileModifyOperator = operatorId,
                SecurityLevelId = securityLevelId,
                FileType = fileType
            };
            entity.FileId = (int)_instance.DataProviderManager.DmsFileDataProvider.Insert(entity);
            int fileVerId = InsertFileVer(0, entity.FileId, fileName, fileExtName, fileSize, currentVerNo, 0, operatorId);
            DmsFileVerDataEntity fileVer = _instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(fileVerId);
            fileVer.FileVerState = (int)EDoc2FileStatus.Normal;
            _instance.DataProviderManager.DmsFileVerDataProvider.Update(fileVer);
            entity.FileLastVerId = entity.FileCurVerId = fileVerId;
            entity.FileCurSize = fileSize;
            _instance.DataProviderManager.DmsFileDataProvider.Update(entity);
            AddToFolder(parentFolderId, 1, fileSize);
            fileLastVerId = fileVerId;
            file = ToFile(entity);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Makes the file a shortcut to the folder (entryType 1) or file (2) (table DmsShortcut).
        /// </summary>
        public int CreateShortcut(string token, int fileId, int entryId, int entryType, string config)
        {
            if (GetFileEntity(fileId) == null)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            _instance.DataProviderManager.DmsShortcutDataProvider.Insert(new DmsShortcutDataEntity { FileId = fileId, ScObjId = entryId, ScObjType = entryType });
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Sends each user of the members ("id,type;...": users 1, departments 2, positions 4, groups 8) a message
        /// that links to the folder (entryType 1) or file (2), with the sender's words.
        /// </summary>
        public int SendInnerLinkMessage(string token, int entryId, int entryType, string userInfo, string message)
        {
            UserInfoOf(token, out int operatorId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            string entryName = EntryName(entryId, entryType, out int parentId, out string parentName);
            foreach (UserInfo user in MemberUsers(userInfo))
            {
                AddMessageToMessageList(token, user.IdentityId, operatorId, entryType, (int)EDoc2MessageType.Custom, entryId, entryName, 0, null, parentId, parentName, 0, message);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The users of a member list "id,type;..." (users 1, departments 2 with their subdepartments, positions 4,
        /// groups 8), each once.
        /// </summary>
        internal List<UserInfo> MemberUsers(string userInfo)
        {
            var users = new List<UserInfo>();
            foreach (string member in (userInfo ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = member.Split(',');
                if (parts.Length < 2 || !int.TryParse(parts[0], out int id) || !int.TryParse(parts[1], out int type))
                {
                    continue;
                }
                List<UserInfo> found = null;
                switch ((MemberType)type)
                {
                    case MemberType.User:
                        _instance.OrgnizationManagement.GetUserByIdentityId(id, out UserInfo user);
                        found = user == null ? null : new List<UserInfo> { user };
                        break;
                    case MemberType.Department:
                        _instance.OrgnizationManagement.GetChildUsersInDepartment(id, true, out found);
                        break;
                    case MemberType.Position:
                        _instance.OrgnizationManagement.GetChildUsersInPosition(id, out found);
                        break;
                    case MemberType.Group:
                        _instance.OrgnizationManagement.GetChildUsersInUserGroup(id, out found);
                        break;
                }
                users.AddRange((found ?? new List<UserInfo>()).Where(u => users.All(a => a.IdentityId != u.IdentityId)));
            }
            return users;
        }

        /// <summary>
        /// The name of the folder (entryType 1) or file, and of the folder it is in.
        /// </summary>
        internal string EntryName(int entryId, int entryType, out int parentId, out string parentName)
        {
            parentId = 0;
            parentName = null;
            string name = null;
            if (entryType == 1)
            {
                DmsFolderDataEntity folder = GetFolderEntity(entryId);
                name = folder?.FolderName;
                parentId = folder == null ? 0 : folder.ParentFolderId;
            }
            else
            {
                DmsFileDataEntity file = GetFileEntity(entryId);
                name = file?.FileName;
                parentId = file == null ? 0 : file.ParentFolderId;
            }
            parentName = GetFolderEntity(parentId)?.FolderName;
            return name;
        }

        /// <summary>
        /// Writes the reason a user gave for a download (operation optType) to the operation log.
        /// </summary>
        public int InsertDownloadDesc(string token, string userName, int fileId, int optType, string downloadDesc)
        {
            string fileName = EntryName(fileId, 2, out int parentId, out string parentName);
            _instance.LogManagement.InsertLogOperation(token, (MelvoZa.Log.LogOperationType)optType, fileId, fileName, parentId, parentName, downloadDesc);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The ways of uploading: the plain upload (the ISO document types are uploaded through the ISO module, which
        /// this build has no licence for).
        /// </summary>
        public int GetUploadTypes(out List<UploadType> uploadTypes)
        {
            uploadTypes = new List<UploadType> { new UploadType { Id = UploadType.None, Name = "Upload", Url = string.Empty } };
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The address of the first custom operation of the folder (entryType 1) or file, and whether it opens in a
        /// new window; an empty address when it has none.
        /// </summary>
        public int GetCustomOperationUrl(string token, int entryId, int entryType, out string url, out bool newWindow, int operationType = 0)
        {
            _instance.CustomEventManagement.GetCustomEventList(entryId, entryType == 2, out List<CustomEventInfo> events);
            CustomEventInfo first = events.FirstOrDefault();
            url = first == null ? string.Empty : first.EventUrl;
            newWindow = first != null && first.NewWindow;
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Copies the folders and files into the target folder as the other CopyAsync does.
        /// </summary>
        public int CopyAsync(string token, int[] folderIds, int[] fileIds, int targetFolderId, bool copyMetadata, bool copyPermission, ref string attachmentName)
        {
            return CopyAsync(token, folderIds, fileIds, targetFolderId, copyMetadata, copyPermission, false, 0, out string taskId);
        }

        /// <summary>
        /// The permission templates of the folder ownerId (0: those of the whole system), by name (table DmsPermissionTemplate).
        /// </summary>
        public int GetTemplatePermissionByOwnerId(int ownerId, out List<IPermissionTemplate> templates)
        {
            templates = _instance.DataProviderManager.DmsPermissionTemplateDataProvider.Query(t => t.OwnerId == ownerId)
                .OrderBy(t => t.TemplateName)
                .Select(t => new IPermissionTemplate { TemplateId = t.TemplateId, TemplateName = t.TemplateName, OwnerType = t.OwnerType, OwnerId = t.OwnerId })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The permission template the folder inherits: the first of those of the folder or of the nearest folder above
        /// it that has one; Unsuccessful when none has.
        /// </summary>
        public int GetSuccessionPermissionTemplateId(string token, int folderId, out int templateId)
        {
            templateId = 0;
            DmsFolderDataEntity folder = GetFolderEntity(folderId);
            if (folder == null)
            {
                return EDoc2WebCode.DS_FolderNotFound;
            }
            foreach (string id in folder.FolderPath.Split(PathSeparator).Reverse())
            {
                GetTemplatePermissionByOwnerId(int.Parse(id), out List<IPermissionTemplate> templates);
                if (templates.Count > 0)
                {
                    templateId = templates[0].TemplateId;
                    return (int)EDocErrorCode.Success;
                }
            }
            return (int)EDocErrorCode.Unsuccessful;
        }
    }
}
