using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A sub navigation entry (table DmsSubNavigation); its icon is kept as Base64.
    /// </summary>
    public class DmsSubNavigationDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int NavType { get; set; }

        public string ClassName { get; set; }

        public string Title { get; set; }

        public string Zhcn { get; set; }

        public string Zhtw { get; set; }

        public string En { get; set; }

        public string Ja { get; set; }

        [StringLength(2000)]
        public string NavWcmLink { get; set; }

        public string IconName { get; set; }

        public bool Nav { get; set; }

        public bool Activity { get; set; }

        public int Sort { get; set; }

        [StringLength(1000000)]
        public string Image { get; set; }
    }

    /// <summary>
    /// An entry of the information bar (table DmsInfoBar).
    /// </summary>
    public class DmsInfoBarDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Hash { get; set; }

        public string ClassName { get; set; }

        public string Title { get; set; }

        public string Zhtw { get; set; }

        public string En { get; set; }

        public string Jp { get; set; }

        public int Sort { get; set; }

        public bool IsShow { get; set; }

        public bool IsCustom { get; set; }
    }

    /// <summary>
    /// A module or entity (Kind "module" or "entity") that an information bar entry can show (table DmsInfoBarSource).
    /// </summary>
    public class DmsInfoBarSourceDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string Kind { get; set; }

        public string Name { get; set; }
    }
}
