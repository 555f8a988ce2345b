namespace MelvoZa.Rule
{
    /// <summary>
    /// A catalog that groups rules.
    /// </summary>
    public class EDoc2RuleCatalog
    {
        public int CatalogId { get; set; }

        public string CatalogName { get; set; }
    }
}
