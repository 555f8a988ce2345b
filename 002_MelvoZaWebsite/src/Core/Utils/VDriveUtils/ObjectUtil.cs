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
            return int.TryParse(value?.ToString(), out int result) ? result : 0;
        }
    }
}
