using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A warning forecast: a named rule (Content, JSON) over the operations log kept in Elasticsearch.
    /// </summary>
    public class DmsWarnForcastDataEntity
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        [StringLength(65535)]
        public string Content { get; set; }

        public bool Enable { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
