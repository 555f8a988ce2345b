using System;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetTemplatePermission(out List<IPermissionTemplate> templates);

        int CreateTemplatePermission(string templateName, int ownerType, int ownerId, out int templateId);

        int ChangeTemplatePermission(int templateId, string templateName, int ownerType, int ownerId);

        int DeleteTemplatePermission(int templateId);

        int GetTemplatePermissionPerm(out List<IPermissionTemplatePerm> perms);

        int CreateTemplatePermissionPerm(int templateId, int memberTemplateId, int memberId, int memberType, DateTime startTime, DateTime expiredTime, int permFiles, int permFolders, int permFileVers, int permCateId, int permFileAttachs);

        int ChangeTemplatePermissionPerm(int templateId, int memberTemplateId, int memberId, int memberType, DateTime startTime, DateTime expiredTime, int permFiles, int permFolders, int permFileVers, int permCateId, int permFileAttachs);

        int DeleteTemplatePermissionPermS(int memberId, int memberType, int templateId);

        int GetFolderViewModeList(string token, out List<IFolderViewMode> viewModes);

        int SetDocPermissionType(string token, int permissionType, int displayOrder, int permissionMask);

        int ResetDocPermissionTypes(string token);
    }
}
