using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A catalog of rules.
    /// </summary>
    public class DmsRuleCatalogDataEntity
    {
        [Key]
        public int CatalogId { get; set; }

        public string CatalogName { get; set; }
    }
}
