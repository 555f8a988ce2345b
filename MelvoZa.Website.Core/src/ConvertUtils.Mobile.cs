using System;

namespace MelvoZa.Website
{
    /// <summary>
    /// The conversions of the mobile lists.
    /// </summary>
    public static partial class ConvertUtils
    {
        /// <summary>
        /// The number a value (a form value) holds, else the default.
        /// </summary>
        public static int ConvertObjectToInte32(object obj, int defaultValue)
        {
            return PageHelper.GetStringValue(Convert.ToString(obj)?.Trim(), defaultValue);
        }

        /// <summary>
        /// How long before now a time was, as the lists show it: "刚刚" within a minute, then minutes, hours and days
        /// (up to 30), else the date.
        /// </summary>
        public static string GetDateInterval(DateTime time, DateTime now)
        {
            TimeSpan span = now - time;
            if (span.TotalMinutes < 1)
            {
                return "刚刚";
            }
            if (span.TotalHours < 1)
            {
                return (int)span.TotalMinutes + "分钟前";
            }
            if (span.TotalDays < 1)
            {
                return (int)span.TotalHours + "小时前";
            }
            return span.TotalDays <= 30 ? (int)span.TotalDays + "天前" : time.ToString("yyyy-MM-dd");
        }
    }
}
