using System.Linq;

namespace MelvoZa.Common
{
    public static class StringArrayExtensions
    {
        /// <summary>
        /// The numbers the strings hold (each must be one).
        /// </summary>
        public static int[] StringArrayToIntArray(this string[] values)
        {
            return values.Select(int.Parse).ToArray();
        }
    }
}
