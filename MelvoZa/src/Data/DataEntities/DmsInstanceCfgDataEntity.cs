using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// One setting of the instance, by name (table DmsInstanceCfg).
    /// </summary>
    public class DmsInstanceCfgDataEntity
    {
        [Key]
        public string CfgName { get; set; }

        [StringLength(4000)]
        public string CfgValue { get; set; }
    }
}
