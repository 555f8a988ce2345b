using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.Core.Utils.VDriveUtils
{
    /// <summary>
    /// Reads the client's loosely typed values.
    /// </summary>
    public class ObjectUtil
    {
        /// <summary>
        /// The value as a number; 0 when it is none.
        /// </summary>
        public int ConvertToInt(object value)
        {
            return ConvertToInt(value, 0);
        }

        /// <summary>
        /// The value as a number; the default when it is none.
        /// </summary>
        public int ConvertToInt(object value, int defaultValue)
        {
            return int.TryParse(value?.ToString(), out int result) ? result : defaultValue;
        }

        /// <summary>
        /// The value as a long number; the default when it is none.
        /// </summary>
        public long ConvertToLong(object value, long defaultValue)
        {
            return long.TryParse(value?.ToString(), out long result) ? result : defaultValue;
        }

        /// <summary>
        /// The value as text; empty when it is none.
        /// </summary>
        public string ConvertToString(object value)
        {
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The value as a time; DateTime.MinValue when it is none.
        /// </summary>
        public DateTime ConvertToDateTime(object value)
        {
            if (value is DateTime time)
            {
                return time;
            }
            return DateTime.TryParse(value?.ToString(), out DateTime result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// The value as true or false ("1" counts as true); the default when it is none.
        /// </summary>
        public bool ConvertToBoolean(object value, bool defaultValue = false)
        {
            var text = value?.ToString();
            if (text == "1" || text == "0")
            {
                return text == "1";
            }
            return bool.TryParse(text, out bool result) ? result : defaultValue;
        }

        /// <summary>
        /// The value under the key; null when the dictionary lacks it.
        /// </summary>
        public object ReadDictValue(Dictionary<string, object> dict, string key)
        {
            return dict != null && dict.TryGetValue(key, out object value) ? value : null;
        }

        /// <summary>
        /// The ids of a separated list ("1,2,3"), skipping what is no number.
        /// </summary>
        public List<int> IdListStringToList(string ids, string separator)
        {
            return PathListStringToList(ids, separator).Select(id => ConvertToInt(id, 0)).Where(id => id != 0).ToList();
        }

        /// <summary>
        /// The items of a separated list, empty ones left out.
        /// </summary>
        public List<string> PathListStringToList(string paths, string separator)
        {
            return (paths ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
