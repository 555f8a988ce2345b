using System.IO;

namespace MelvoZa.Core.Storage
{
    /// <summary>
    /// Names the files of the shared storage: a file stored with a timestamp keeps it in its name ("a/b.png" at
    /// 123 is "a/b_123.png"), so each version has its own local copy.
    /// </summary>
    public static class SharedStorageHelper
    {
        public static string ResolveFilePath(string filePath, long? timestamp)
        {
            filePath = filePath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            if (timestamp == null)
            {
                return filePath;
            }
            string name = Path.GetFileNameWithoutExtension(filePath) + "_" + timestamp.Value + Path.GetExtension(filePath);
            return Path.Combine(Path.GetDirectoryName(filePath), name);
        }
    }
}
