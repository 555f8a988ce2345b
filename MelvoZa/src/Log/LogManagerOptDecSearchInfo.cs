using System;

namespace MelvoZa.Log
{
    /// <summary>
    /// The filter and page of an administration log query; an empty module or name filters nothing.
    /// </summary>
    public class LogManagerOptDecSearchInfo
    {
        public string Moduel_Name { get; set; }

        public string User_RealName { get; set; }

        public DateTime Opt_BeginTime { get; set; }

        public DateTime Opt_EndTime { get; set; }

        public int PageNum { get; set; }

        public int PageSize { get; set; }

        public bool SortDesc { get; set; }
    }
}
