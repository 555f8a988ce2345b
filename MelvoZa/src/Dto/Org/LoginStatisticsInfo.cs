using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// One row of the sign-in report: the user, whether the user signed in (loginStatus 0) and when.
    /// </summary>
    public class LoginStatisticsInfo
    {
        public int id { get; set; }
        public string userid { get; set; }
        public int loginStatus { get; set; }
        public DateTime createTime { get; set; }
        public DateTime loginDateTime { get; set; }
    }
}
