using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An entry of the configurable menus (table DmsMenuConfig); a top entry has ParentId 0.
    /// </summary>
    public class DmsMenuConfigDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int ParentId { get; set; }

        public int IsSystem { get; set; }

        [StringLength(1000)]
        public string Command { get; set; }

        public string Icon { get; set; }

        public string ModeleType { get; set; }

        public string Type { get; set; }

        public string Perm { get; set; }

        public string Textzhcn { get; set; }

        public string Textzhtw { get; set; }

        public string Texten { get; set; }

        public string Textjp { get; set; }
    }

    /// <summary>
    /// The place of a menu entry in a module and entry type, with its order and whether it is shown
    /// (table DmsModuleMenu).
    /// </summary>
    public class DmsModuleMenuDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string ModuleId { get; set; }

        public string TypeId { get; set; }

        public string MenuId { get; set; }

        public string SortNum { get; set; }

        public bool IsShow { get; set; }
    }

    /// <summary>
    /// A quick navigation entry (table DmsQuickNavigation).
    /// </summary>
    public class DmsQuickNavigationDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string ModuleId { get; set; }

        public bool Nav { get; set; }

        public string Route { get; set; }

        public int Sort { get; set; }

        public string Title { get; set; }

        public string Hash { get; set; }

        public bool Activity { get; set; }
    }
}
