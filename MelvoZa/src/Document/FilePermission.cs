namespace MelvoZa.Document
{
    /// <summary>
    /// Permission bits on a file that the website checks.
    /// </summary>
    public static class FilePermission
    {
        /// <summary>
        /// The file may get new versions (checked in).
        /// </summary>
        public const int FilePermission_CheckIn = 0x10;
    }
}
