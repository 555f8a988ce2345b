using System;
using System.Collections;
using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        private const int UserMember = (int)OrgType.User;

        /// <summary>
        /// The number of permissions the user (by number) holds itself on metadata types and attributes.
        /// </summary>
        public int GetUserObjPermByUserId(int userId)
        {
            return _instance.DataProviderManager.DmsMetaPermDataProvider.QueryCount(p => p.MemberType == UserMember && p.MemberId == userId);
        }

        /// <summary>
        /// The number of permissions the user (by number) holds itself on folders and files; AccountNotFoundException
        /// for an unknown user.
        /// </summary>
        public int GetFileAndFolderPermissionCount(int userId)
        {
            if (_instance.OrgnizationManagement.GetUserBasicInfo(userId) == null)
            {
                throw new AccountNotFoundException();
            }
            return _instance.DataProviderManager.DmsDocPermissionDataProvider.QueryCount(p => p.MemberType == UserMember && p.MemberId == userId);
        }

        /// <summary>
        /// Takes the user's own permissions on folders, files and metadata away; with a new user (not 0), hands
        /// them to it, added to what it holds on the same folder, file or metadata.
        /// </summary>
        public int RemovePermissionsByUserId(string token, int userId, int newUserId)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            var data = _instance.DataProviderManager;
            HandOver(data.DmsDocPermissionDataProvider, data.DmsDocPermissionDataProvider.Query(p => p.MemberType == UserMember && p.MemberId == userId), newUserId,
                row => data.DmsDocPermissionDataProvider.SelectFirstOrDefault(p => p.EntryType == row.EntryType && p.EntryId == row.EntryId && p.MemberType == UserMember && p.MemberId == newUserId),
                (heir, row) =>
                {
                    heir.Permission |= row.Permission;
                    heir.PermFolders |= row.PermFolders;
                    heir.PermFiles |= row.PermFiles;
                    heir.PermFileVers |= row.PermFileVers;
                    heir.PermFileAttachs |= row.PermFileAttachs;
                },
                row => row.MemberId = newUserId);
            HandOver(data.DmsMetaPermDataProvider, data.DmsMetaPermDataProvider.Query(p => p.MemberType == UserMember && p.MemberId == userId), newUserId,
                perm => data.DmsMetaPermDataProvider.SelectFirstOrDefault(p => p.TypeId == perm.TypeId && p.AttrId == perm.AttrId && p.MemberType == UserMember && p.MemberId == newUserId),
                (heir, perm) => heir.PermData |= perm.PermData,
                perm => perm.MemberId = newUserId);
            return result;
        }

        /// <summary>
        /// Gives each row to the new user (none: deletes it); where the new user holds a row of its own on the same
        /// thing, adds the row to it instead.
        /// </summary>
        private static void HandOver<T>(DataProviderBase<T> provider, IEnumerable<T> rows, int newUserId, Func<T, T> heirOf, Action<T, T> add, Action<T> give) where T : class
        {
            foreach (T row in rows)
            {
                T heir = newUserId == 0 ? null : heirOf(row);
                if (newUserId != 0 && heir == null)
                {
                    give(row);
                    provider.Update(row);
                    continue;
                }
                if (heir != null)
                {
                    add(heir, row);
                    provider.Update(heir);
                }
                provider.Delete(row);
            }
        }

        /// <summary>
        /// Writes the user's new name where folders and files keep it as the name of their operator.
        /// </summary>
        public void UpdateAllFolderAndFileUserNameByUserId(int userIdentityId, string userName)
        {
            var columns = new[]
            {
                ("DmsFolderDataEntity", "FolderCreateOperator", "FolderCreateOperatorName"),
                ("DmsFolderDataEntity", "FolderModifyOperator", "FolderModifyOperatorName"),
                ("DmsFolderDataEntity", "FolderDeleteOperator", "FolderDeleteOperatorName"),
                ("DmsFileDataEntity", "FileDeleteOperator", "FileDeleteOperatorName"),
                ("DmsFileDataEntity", "FileCurrentOperatorId", "FileCurrentOperatorName")
            };
            foreach (var (entity, idColumn, nameColumn) in columns)
            {
                _instance.DataProviderManager.DmsFolderDataProvider.UpdateBYHQL("update " + entity + " set " + nameColumn + " = :name where " + idColumn + " = :id",
                    new Hashtable { ["name"] = userName, ["id"] = userIdentityId });
            }
        }

        /// <summary>
        /// The names of the folders of the path of folder ids, joined by '\'.
        /// </summary>
        public string GetActualFolderPath(string folderPath)
        {
            return ((EDoc2FolderManagement)_instance.EDoc2FolderManagement).NamePath(folderPath, false);
        }
    }
}
