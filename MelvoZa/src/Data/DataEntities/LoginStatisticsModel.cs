using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// Whether a user signed in during one period (of AggereateType Type, starting at CreateTime), and first when
    /// (table LoginStatisticsModel).
    /// </summary>
    public class LoginStatisticsModel
    {
        [Key]
        public int Id { get; set; }

        public string UserId { get; set; }

        public int Type { get; set; }

        public int LoginStatus { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LoginDateTime { get; set; }
    }
}
