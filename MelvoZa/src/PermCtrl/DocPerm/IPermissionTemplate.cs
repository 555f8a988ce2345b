using System;

namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A named permission template of a folder (OwnerType 1) or file (2); OwnerId 0: a template for all.
    /// </summary>
    public class IPermissionTemplate
    {
        public int TemplateId { get; set; }

        public string TemplateName { get; set; }

        public int OwnerType { get; set; }

        public int OwnerId { get; set; }
    }

    /// <summary>
    /// A member's permissions in a permission template.
    /// </summary>
    public class IPermissionTemplatePerm
    {
        public int permId { get; set; }

        public int templateId { get; set; }

        public int memberTemplateId { get; set; }

        public int memberType { get; set; }

        public int memberId { get; set; }

        public int permission { get; set; }

        public DateTime startTime { get; set; }

        public DateTime expiredTime { get; set; }

        public int permPermFiles { get; set; }

        public int permPermFolders { get; set; }

        public int permPermFileVers { get; set; }

        public int permCateId { get; set; }

        public int permPermFileAttachs { get; set; }
    }
}
