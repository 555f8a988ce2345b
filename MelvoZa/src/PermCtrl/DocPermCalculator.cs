using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.PermCtrl
{
    /// <summary>
    /// Works out a user's permission on a folder or file from the stored permissions (DmsDocPermission). The
    /// administrator, and the creator of the folder, hold every bit (the creator only up to the security levels, as
    /// below). Anyone else holds the bits of the permissions
    /// given to the user, the user's department, positions and groups (Everyone among them), within their start and
    /// expiry times, on the folder and on every folder above it (a folder inherits from its parents), and for a
    /// file on the file too; and nothing where the folder, one above it or the file is set to a security level
    /// above the user's (SecEntry, SecMember).
    /// </summary>
    public class DocPermCalculator : IDocPermCalculator
    {
        private readonly IEDoc2Instance instance;

        public DocPermCalculator(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public int CalculateFolderPerm(int folderId, string folderPath, int folderCreateOperator, int userId)
        {
            UserInfo user = OrganizationServiceManager.GetInstance().UserService.GetUserByIdentityId(userId);
            return Calculate(user, folderPath, 0, folderCreateOperator == userId);
        }

        public int CalculateFilePerm(IEDoc2File file, int userId)
        {
            IEDoc2Folder folder;
            instance.DocumentManagement.GetFolderById(file.ParentFolderId, out folder);
            UserInfo user = OrganizationServiceManager.GetInstance().UserService.GetUserByIdentityId(userId);
            return Calculate(user, file.FilePath, file.FileId, folder != null && folder.FolderCreateOperator == userId);
        }

        /// <summary>
        /// The bits held along the path of folder ids ("1\5\9"), and on the file (none for 0); every bit for the
        /// owner. None where a folder of the path, or the file, is set to a security level above the user's level
        /// in its category.
        /// </summary>
        private int Calculate(UserInfo user, string folderPath, int fileId, bool owner)
        {
            if (user == null)
            {
                return 0;
            }
            if (user.Role == UserRole.SystemAdministrator)
            {
                return -1;
            }
            List<int> folderIds = PathIds(folderPath);
            int folderType = (int)EDoc2AccessType.Folder, fileType = (int)EDoc2AccessType.File;
            HashSet<string> members = MembersOf(user);
            if (instance.DataProviderManager.DmsSecEntryDataProvider.Query(e => (e.EntryType == folderType && folderIds.Contains(e.EntryId)) || (e.EntryType == fileType && e.EntryId == fileId))
                .Any(e => e.EntryLevel > instance.DataProviderManager.SecMemberDataProvider.Query(m => m.CateId == e.CateId).Where(m => members.Contains(m.MemberType + ":" + m.MemberId)).Select(m => m.MemberLevel).DefaultIfEmpty(0).Max()))
            {
                return 0;
            }
            return owner ? -1 : Entries(members, folderIds, fileId).Aggregate(0, (perm, p) => perm | p.Permission);
        }

        /// <summary>
        /// The stored permissions that reach the user (by number) along the path of folder ids, and on the file (none
        /// for 0), within their times.
        /// </summary>
        public List<DmsDocPermissionDataEntity> EntriesOf(int userId, string folderPath, int fileId)
        {
            UserInfo user = OrganizationServiceManager.GetInstance().UserService.GetUserByIdentityId(userId);
            return user == null ? new List<DmsDocPermissionDataEntity>() : Entries(MembersOf(user), PathIds(folderPath), fileId);
        }

        private List<DmsDocPermissionDataEntity> Entries(HashSet<string> members, List<int> folderIds, int fileId)
        {
            int folderType = (int)EDoc2AccessType.Folder, fileType = (int)EDoc2AccessType.File;
            DateTime now = DateTime.Now;
            return instance.DataProviderManager.DmsDocPermissionDataProvider
                .Query(p => (p.EntryType == folderType && folderIds.Contains(p.EntryId)) || (p.EntryType == fileType && p.EntryId == fileId))
                .Where(p => members.Contains(p.MemberType + ":" + p.MemberId) && p.StartTime <= now && (p.ExpiredTime == DateTime.MinValue || p.ExpiredTime >= now)).ToList();
        }

        private static List<int> PathIds(string folderPath)
        {
            return (folderPath ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }

        /// <summary>
        /// The user and what the user belongs to, as "memberType:identityId".
        /// </summary>
        private static HashSet<string> MembersOf(UserInfo user)
        {
            OrganizationServiceManager org = OrganizationServiceManager.GetInstance();
            var members = new HashSet<string> { (int)OrgType.User + ":" + user.IdentityId, (int)OrgType.Department + ":" + user.MainDepartmentIdentityId };
            foreach (string positionId in ((UserService)org.UserService).GetPositionIds(user))
            {
                PositionInfo position = org.PositionService.GetPositionById(positionId);
                if (position != null)
                {
                    members.Add((int)OrgType.Position + ":" + position.IdentityId);
                }
            }
            IEnumerable<GroupModel> everyone = org.DataProviderManager.GroupDataProvider.Query(g => g.Code == "Everyone");
            foreach (int groupId in org.UserService.GetGroupList(user.ID).Select(g => g.IdentityId).Concat(everyone.Select(g => g.IdentityId)))
            {
                members.Add((int)OrgType.Group + ":" + groupId);
            }
            return members;
        }
    }
}
