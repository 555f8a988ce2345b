namespace MelvoZa.MetaData
{
    /// <summary>
    /// Links an entity (such as a file) to a record of a metadata type.
    /// </summary>
    public class EDoc2Entitymetamap
    {
        public string metaTypeId { get; set; }

        public string metaRecordId { get; set; }
    }
}
