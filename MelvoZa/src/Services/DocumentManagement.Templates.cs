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
    /// Permission templates (tables DmsPermissionTemplate and DmsPermissionTemplatePerm): named sets of members'
    /// permissions a folder (OwnerType 1) or file offers, or all of them (OwnerId 0); and the folder view modes.
    /// </summary>
    public partial class DocumentManagement
    {
        public int GetTemplatePermission(out List<IPermissionTemplate> templates)
        {
            templates = _instance.DataProviderManager.DmsPermissionTemplateDataProvider.Select().OrderBy(t => t.TemplateName)
                .Select(t => new IPermissionTemplate { TemplateId = t.TemplateId, TemplateName = t.TemplateName, OwnerType = t.OwnerType, OwnerId = t.OwnerId })
                .ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a template; InvalidArgument for an empty name, DuplicatedObject when the owner has one of that name.
        /// </summary>
        public int CreateTemplatePermission(string templateName, int ownerType, int ownerId, out int templateId)
        {
            templateId = 0;
            int result = CheckTemplateName(0, templateName, ownerId);
            if (result == (int)EDocErrorCode.Success)
            {
                var template = new DmsPermissionTemplateDataEntity { TemplateName = templateName.Trim(), OwnerType = ownerType, OwnerId = ownerId };
                templateId = Convert.ToInt32(_instance.DataProviderManager.DmsPermissionTemplateDataProvider.Insert(template));
            }
            return result;
        }

        public int ChangeTemplatePermission(int templateId, string templateName, int ownerType, int ownerId)
        {
            DmsPermissionTemplateDataEntity template = _instance.DataProviderManager.DmsPermissionTemplateDataProvider.SelectByPrimaryKeys(templateId);
            int result = template == null ? (int)EDocErrorCode.Unsuccessful : CheckTemplateName(templateId, templateName, ownerId);
            if (result == (int)EDocErrorCode.Success)
            {
                template.TemplateName = templateName.Trim();
                template.OwnerType = ownerType;
                template.OwnerId = ownerId;
                _instance.DataProviderManager.DmsPermissionTemplateDataProvider.Update(template);
            }
            return result;
        }

        /// <summary>
        /// Deletes the template with its members' permissions.
        /// </summary>
        public int DeleteTemplatePermission(int templateId)
        {
            foreach (DmsPermissionTemplatePermDataEntity perm in _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Query(p => p.TemplateId == templateId))
            {
                _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Delete(perm);
            }
            return _instance.DataProviderManager.DmsPermissionTemplateDataProvider.DeleteByPrimaryKeys(templateId) == 1 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        public int GetTemplatePermissionPerm(out List<IPermissionTemplatePerm> perms)
        {
            perms = _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Select().Select(p => new IPermissionTemplatePerm
            {
                permId = p.PermId, templateId = p.TemplateId, memberTemplateId = p.MemberTemplateId, memberType = p.MemberType, memberId = p.MemberId,
                startTime = p.StartTime, expiredTime = p.ExpiredTime, permPermFiles = p.PermFiles, permPermFolders = p.PermFolders,
                permPermFileVers = p.PermFileVers, permCateId = p.PermCateId, permPermFileAttachs = p.PermFileAttachs
            }).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Gives the member permissions in the template; Unsuccessful when there is no such template.
        /// </summary>
        public int CreateTemplatePermissionPerm(int templateId, int memberTemplateId, int memberId, int memberType, DateTime startTime, DateTime expiredTime, int permFiles, int permFolders, int permFileVers, int permCateId, int permFileAttachs)
        {
            if (_instance.DataProviderManager.DmsPermissionTemplateDataProvider.SelectByPrimaryKeys(templateId) == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            var perm = new DmsPermissionTemplatePermDataEntity { TemplateId = templateId, MemberId = memberId, MemberType = memberType };
            SetTemplatePerm(perm, memberTemplateId, startTime, expiredTime, permFiles, permFolders, permFileVers, permCateId, permFileAttachs);
            _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Insert(perm);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Changes the member's permissions in the template; Unsuccessful when the member has none there.
        /// </summary>
        public int ChangeTemplatePermissionPerm(int templateId, int memberTemplateId, int memberId, int memberType, DateTime startTime, DateTime expiredTime, int permFiles, int permFolders, int permFileVers, int permCateId, int permFileAttachs)
        {
            DmsPermissionTemplatePermDataEntity perm = _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.SelectFirstOrDefault(p => p.TemplateId == templateId && p.MemberId == memberId && p.MemberType == memberType);
            if (perm == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            SetTemplatePerm(perm, memberTemplateId, startTime, expiredTime, permFiles, permFolders, permFileVers, permCateId, permFileAttachs);
            _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Update(perm);
            return (int)EDocErrorCode.Success;
        }

        public int DeleteTemplatePermissionPermS(int memberId, int memberType, int templateId)
        {
            IList<DmsPermissionTemplatePermDataEntity> perms = _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Query(p => p.TemplateId == templateId && p.MemberId == memberId && p.MemberType == memberType);
            foreach (DmsPermissionTemplatePermDataEntity perm in perms)
            {
                _instance.DataProviderManager.DmsPermissionTemplatePermDataProvider.Delete(perm);
            }
            return perms.Count > 0 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// The ways a folder's content may be shown: the default list views (entry type 0).
        /// </summary>
        public int GetFolderViewModeList(string token, out List<IFolderViewMode> viewModes)
        {
            viewModes = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                viewModes = _instance.DataProviderManager.DmsDocViewDataProvider.Query(v => v.EntryType == 0).OrderBy(v => v.Id)
                    .Select((v, i) => new IFolderViewMode { ViewModeId = v.Id, ViewModeName = v.ViewName, SortOrder = i }).ToList();
            }
            return result;
        }

        /// <summary>
        /// Sets the mask and place of the permission type; only a system administrator may.
        /// </summary>
        public int SetDocPermissionType(string token, int permissionType, int displayOrder, int permissionMask)
        {
            int result = CheckAdministrator(token);
            if (result == (int)EDocErrorCode.Success)
            {
                var provider = _instance.DataProviderManager.DmsDocPermissionTypeDataProvider;
                provider.DeleteByPrimaryKeys(permissionType);
                provider.Insert(new DmsDocPermissionTypeDataEntity { PermissionType = permissionType, PermissionMask = permissionMask, DisplayOrder = displayOrder });
            }
            return result;
        }

        /// <summary>
        /// Drops the permission types that are set; only a system administrator may.
        /// </summary>
        public int ResetDocPermissionTypes(string token)
        {
            int result = CheckAdministrator(token);
            if (result == (int)EDocErrorCode.Success)
            {
                _instance.DataProviderManager.DmsDocPermissionTypeDataProvider.Select().ToList().ForEach(t => _instance.DataProviderManager.DmsDocPermissionTypeDataProvider.Delete(t));
            }
            return result;
        }

        private int CheckTemplateName(int templateId, string templateName, int ownerId)
        {
            if (string.IsNullOrWhiteSpace(templateName))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            string name = templateName.Trim();
            return _instance.DataProviderManager.DmsPermissionTemplateDataProvider.QueryCount(t => t.OwnerId == ownerId && t.TemplateName == name && t.TemplateId != templateId) > 0
                ? (int)EDocErrorCode.DuplicatedObject : (int)EDocErrorCode.Success;
        }

        private static void SetTemplatePerm(DmsPermissionTemplatePermDataEntity perm, int memberTemplateId, DateTime startTime, DateTime expiredTime, int permFiles, int permFolders, int permFileVers, int permCateId, int permFileAttachs)
        {
            perm.MemberTemplateId = memberTemplateId;
            perm.StartTime = startTime;
            perm.ExpiredTime = expiredTime;
            perm.PermFiles = permFiles;
            perm.PermFolders = permFolders;
            perm.PermFileVers = permFileVers;
            perm.PermCateId = permCateId;
            perm.PermFileAttachs = permFileAttachs;
        }
    }
}
