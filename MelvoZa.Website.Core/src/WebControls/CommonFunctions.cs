using System;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Small helpers of the handlers.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// The numbers of the texts (each must be a number).
        /// </summary>
        public static int[] StringArrayToIntArray(string[] values)
        {
            return values.Select(value => Convert.ToInt32(value)).ToArray();
        }

        /// <summary>
        /// A size in bytes as shown: in the largest unit it reaches, up to two decimals ("1.5 MB").
        /// </summary>
        public static string DisposeFileSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double value = size;
            int unit = 0;
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##") + " " + units[unit];
        }
    }
}
