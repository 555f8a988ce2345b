using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The IP limit of a folder (table DmsFolderIPLimit).
    /// </summary>
    public class DmsFolderIPLimitDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int FolderId { get; set; }

        public int UserId { get; set; }

        [StringLength(4000)]
        public string IPLimit { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
