namespace MelvoZa
{
    /// <summary>
    /// A module and entry type a menu entry is bound to, with its place in the order.
    /// </summary>
    public class IModuleMenu
    {
        public string ModuleId { get; set; }

        public string TypeId { get; set; }

        public string MenuId { get; set; }

        public string SortNum { get; set; }
    }
}
