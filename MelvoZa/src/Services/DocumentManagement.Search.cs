using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// What the search result lists show.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The list views that the search results of the folder offer (entry type 256).
        /// </summary>
        public int GetSearchDocViewList(string token, int entryType, int entryId, out List<DocView.DocViewInfo> docViewList)
        {
            return GetEntyDocViewList(token, entryType, entryId, out docViewList);
        }

        /// <summary>
        /// The token's user's personal folder, made the first time it is asked for.
        /// </summary>
        public int GetTopPersonalFolder(string token, ref IEDoc2Folder folder)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success && (result = GetTopPersonalFolderId(user, out int folderId)) == (int)EDocErrorCode.Success)
            {
                result = GetFolderById(folderId, out folder);
            }
            return result;
        }

        /// <summary>
        /// The folders and files (in that order, those not deleted) as the lists show them, each with its
        /// relativePath: the names of the folders it is in, from its space (PublicRoot, PersonalRoot, Team).
        /// </summary>
        public int GetSearchList(List<int> folderIds, List<int> fileIds, out IDocListInfo docList)
        {
            docList = new IDocListInfo
            {
                FoldersInfo = folderIds.Select(GetFolderEntity).Where(f => f != null).Select(f => WithRelativePath(ToFolderDict(f), f.ParentFolderId)).ToList(),
                FilesInfo = fileIds.Select(GetFileEntity).Where(f => f != null).Select(f => WithRelativePath(ToFileDict(f), f.ParentFolderId)).ToList(),
                InfoItems = ListColumns(),
                Settings = new Dictionary<string, object>()
            };
            return (int)EDocErrorCode.Success;
        }

        private Dictionary<string, object> WithRelativePath(Dictionary<string, object> entry, int parentFolderId)
        {
            DmsFolderDataEntity parent = GetFolderEntity(parentFolderId);
            entry["relativePath"] = parent == null ? string.Empty : string.Join(PathSeparator.ToString(), parent.FolderPath.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(int.Parse)
                .Select(id => id == TopPublicFolderId ? "PublicRoot" : id == TopPersonalFolderId ? "PersonalRoot" : id == TopTeamFolderId ? "Team" : GetFolderEntity(id)?.FolderName));
            return entry;
        }
    }
}
