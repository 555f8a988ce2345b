using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A keyword a user searched metadata for.
    /// </summary>
    public class DmsMetaSearchDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int UserId { get; set; }

        public string KeyWord { get; set; }

        public DateTime SearchTime { get; set; }
    }
}
