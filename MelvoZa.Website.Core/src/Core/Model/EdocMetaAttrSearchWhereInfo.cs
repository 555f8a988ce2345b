namespace MelvoZa.Website.Core.Model
{
    /// <summary>
    /// How a metadata condition compares (the compare codes of the search condition XML: Greater "0" ...
    /// LessOrEqual "4"), or, as the condition's relation, that it joins the one before it with AND.
    /// </summary>
    public enum EdocMetaSearchEnum
    {
        Greater = 0,
        Equal = 1,
        Less = 2,
        GreaterOrEqual = 3,
        LessOrEqual = 4,
        And = 5
    }

    /// <summary>
    /// A condition of a search by metadata: the attribute, its type (the metadata type's id), the value, how it
    /// compares and how it joins the condition before it.
    /// </summary>
    public class EdocMetaAttrSearchWhereInfo
    {
        public int MetaAttrId { get; set; }

        public string MetaAttrType { get; set; }

        public string MetaAttrValue { get; set; }

        public EdocMetaSearchEnum MetaAttrValueEnum { get; set; }

        public EdocMetaSearchEnum MetaConditionsEnum { get; set; }
    }
}
