using System;

namespace MelvoZa.Log
{
    /// <summary>
    /// One operation of the administration (back-office) log: who changed what in which module.
    /// </summary>
    public class LogManagerOptDesc
    {
        public int Id { get; set; }

        public string Moduel_Name { get; set; }

        /// <summary>
        /// Add, Delete or Update.
        /// </summary>
        public string Opt_Type { get; set; }

        public string Opt_Desc { get; set; }

        public DateTime Opt_Time { get; set; }

        public int User_Id { get; set; }

        public string User_RealName { get; set; }
    }
}
