using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    /// <summary>
    /// The offline permissions of folders and files (table DmsOfflinePerm) and whether a file is kept offline.
    /// </summary>
    public partial class DocumentManagement
    {
        /// <summary>
        /// The offline permissions on the folder ("FOLDEROFFLINE") or file ("FILEOFFLINE"), with their members' names; their
        /// Original values are the stored ones, for the changes to be compared with.
        /// </summary>
        public int GetOfflineAllPerms(string token, string objectType, int objectId, out List<IEDoc2OfflinePerm> perms)
        {
            perms = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                perms = _instance.DataProviderManager.DmsOfflinePermDataProvider.Query(p => p.ObjectType == objectType && p.ObjectId == objectId).Select(p => new IEDoc2OfflinePerm
                {
                    PermId = p.PermId, MemberId = p.MemberId, MemberType = p.MemberType, MemberName = _instance.OrgnizationManagement.GetMemberName(p.MemberType, p.MemberId, false),
                    ObjectId = p.ObjectId, ObjectType = p.ObjectType, PermissionBegin = p.PermissionBegin, PermissionEnd = p.PermissionEnd,
                    PermData = p.PermData, PermissionStr = p.PermissionStr, state = (DocPermissionState)p.State,
                    OriginalPermCateId = p.PermId, OriginalPermData = p.PermData, OriginalPermissionStr = p.PermissionStr,
                    OriginalStartTime = p.PermissionBegin, OriginalExpiredTime = p.PermissionEnd
                }).ToList();
            }
            return result;
        }

        /// <summary>
        /// Adds, deletes (by PermId, else by member) and changes (by PermId) offline permissions; a change without
        /// PermissionStr keeps the stored one.
        /// </summary>
        public int SetOfflinePerms(string token, string objectType, List<IEDoc2OfflinePerm> addPerms, List<IEDoc2OfflinePerm> deletePerms, List<IEDoc2OfflinePerm> updatePerms)
        {
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            var provider = _instance.DataProviderManager.DmsOfflinePermDataProvider;
            foreach (IEDoc2OfflinePerm perm in deletePerms ?? new List<IEDoc2OfflinePerm>())
            {
                foreach (DmsOfflinePermDataEntity entity in provider.Query(p => p.ObjectType == objectType && p.ObjectId == perm.ObjectId && (p.PermId == perm.PermId || (p.MemberType == perm.MemberType && p.MemberId == perm.MemberId))))
                {
                    provider.Delete(entity);
                }
            }
            foreach (IEDoc2OfflinePerm perm in (addPerms ?? new List<IEDoc2OfflinePerm>()).Concat(updatePerms ?? new List<IEDoc2OfflinePerm>()))
            {
                DmsOfflinePermDataEntity entity = perm.PermId == null ? null : provider.SelectByPrimaryKeys(perm.PermId);
                bool adding = entity == null;
                entity = entity ?? new DmsOfflinePermDataEntity { PermId = Guid.NewGuid().ToString("N"), ObjectType = objectType, ObjectId = perm.ObjectId };
                entity.MemberType = perm.MemberType;
                entity.MemberId = perm.MemberId;
                entity.PermissionBegin = perm.PermissionBegin;
                entity.PermissionEnd = perm.PermissionEnd;
                entity.PermData = perm.PermData;
                entity.PermissionStr = perm.PermissionStr ?? entity.PermissionStr ?? string.Empty;
                entity.State = (int)perm.state;
                if (adding)
                {
                    provider.Insert(entity);
                }
                else
                {
                    provider.Update(entity);
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the file is kept offline.
        /// </summary>
        public int GetFileOfflinePerm(string token, int fileId, out bool offlineEnable)
        {
            DmsFileDataEntity file = GetFileEntity(fileId);
            offlineEnable = file != null && file.FileOfflineState == 1;
            int result = CheckToken(token);
            return result != (int)EDocErrorCode.Success ? result : file == null ? EDoc2WebCode.DS_FileNotFound : result;
        }
    }
}
