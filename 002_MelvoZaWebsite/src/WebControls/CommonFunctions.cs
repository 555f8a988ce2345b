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
    }
}
