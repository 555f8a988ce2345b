namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A permission template: its name and the folder (OwnerType 1, OwnerId) it belongs to; OwnerId 0 for the
    /// templates of the whole system.
    /// </summary>
    public class IPermissionTemplate
    {
        public int TemplateId { get; set; }

        public string TemplateName { get; set; }

        public int OwnerType { get; set; }

        public int OwnerId { get; set; }
    }
}
