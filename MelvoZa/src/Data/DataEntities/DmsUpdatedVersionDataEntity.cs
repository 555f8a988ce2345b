using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A released version of a client package.
    /// </summary>
    public class DmsUpdatedVersionDataEntity
    {
        [Key]
        public string VersionId { get; set; }

        public int ClientType { get; set; }

        public string VersionNumber { get; set; }

        public DateTime ReleaseTime { get; set; }

        [StringLength(4000)]
        public string Remarks { get; set; }

        public string FileName { get; set; }
    }
}
