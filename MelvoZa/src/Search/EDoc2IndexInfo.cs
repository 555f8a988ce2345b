using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Search
{
    /// <summary>
    /// The index state of an object: a file's record (ObjectType 1), a file's content (2) or a folder (3), with the
    /// site and store it was indexed in, how often and when.
    /// </summary>
    public class EDoc2IndexInfo
    {
        [Key]
        public int Id { get; set; }

        public int ObjectId { get; set; }

        public int ObjectType { get; set; }

        /// <summary>
        /// An EFileIndexState.
        /// </summary>
        public int IndexState { get; set; }

        public int IndexSite { get; set; }

        public int IndexCount { get; set; }

        public string IndexStorename { get; set; }

        public DateTime IndexDateTime { get; set; }
    }
}
