using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The administration log (table LogManagerOptDesc).
    /// </summary>
    public class LogManagerOptDescDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string Moduel_Name { get; set; }

        public string Opt_Type { get; set; }

        [StringLength(4000)]
        public string Opt_Desc { get; set; }

        public DateTime Opt_Time { get; set; }

        public int User_Id { get; set; }

        public string User_RealName { get; set; }
    }
}
