using System;
using System.ComponentModel.DataAnnotations;
using MelvoZa.ICore;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// An announcement (table DmsAnnouncement).
    /// </summary>
    public class DmsAnnouncementDataEntity : IAnnouncement
    {
        [Key]
        public int AncId { get; set; }

        public string AncTitle { get; set; }

        [StringLength(8000)]
        public string AncContent { get; set; }

        public DateTime AncCreateTime { get; set; }

        public int AncCreateOperator { get; set; }
    }
}
