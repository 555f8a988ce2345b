using System.IO;
using MelvoZa.Core.Storage;

namespace MelvoZa.Services
{
    public partial class SharedStorageProvider
    {
        /// <summary>
        /// Deletes the file of that timestamp (ticks) from the shared storage and this node's local copy (those there are); with one
        /// node there is no other cache to keep, so isCache changes nothing.
        /// </summary>
        public void DeleteFile(string path, long ticks, bool isCache)
        {
            string relativePath = SharedStorageHelper.ResolveFilePath(path, ticks);
            foreach (string copy in new[] { Path.Combine(StorageRoot, relativePath), Path.Combine(LocalRoot, relativePath) })
            {
                if (File.Exists(copy))
                {
                    File.Delete(copy);
                }
            }
        }
    }
}
