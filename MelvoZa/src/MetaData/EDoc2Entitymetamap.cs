namespace MelvoZa.MetaData
{
    /// <summary>
    /// Links an entity (entityType 1 folder, 2 file) to a record of a metadata type; metaStrategy 0 is the
    /// entity's own metadata, 1 and 2 what a folder sets for its sub-folders and its files.
    /// </summary>
    public class EDoc2Entitymetamap
    {
        public string id { get; set; }

        public int entityType { get; set; }

        public int entityId { get; set; }

        public string metaTypeId { get; set; }

        public string metaRecordId { get; set; }

        public int metaStrategy { get; set; }

        public bool isForce { get; set; }
    }
}
