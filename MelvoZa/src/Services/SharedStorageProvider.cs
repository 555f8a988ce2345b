using System;
using System.IO;
using MelvoZa.Core.Storage;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    public partial class SharedStorageProvider : EDoc2ServiceBase, ISharedStorageProvider, IBaseManagement
    {
        /// <summary>
        /// The folder of this node's local copies: the web root (wwwroot of the working folder), which the static
        /// files are served from.
        /// </summary>
        private static string LocalRoot
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "wwwroot"); }
        }

        /// <summary>
        /// The folder of the shared storage: "shared" under the storage root, the file agent's storage 0.
        /// </summary>
        private static string StorageRoot
        {
            get { return Path.Combine(RegionConfig.GetLocalRootPath(), "shared"); }
        }

        /// <summary>
        /// This node has a local copy of the file (of that timestamp).
        /// </summary>
        public bool ExistsLocalFile(string filePath, long? timestamp = null)
        {
            return File.Exists(Path.Combine(LocalRoot, SharedStorageHelper.ResolveFilePath(filePath, timestamp)));
        }

        /// <summary>
        /// The path of the file's local copy.
        /// </summary>
        public string GetDiskFilePath(string filePath)
        {
            return Path.Combine(LocalRoot, SharedStorageHelper.ResolveFilePath(filePath, null));
        }

        /// <summary>
        /// Reads the file (of that timestamp) from the shared storage, passed through convert when given; with
        /// saveLocal the result is also kept as this node's local copy. Null when the shared storage has no such file.
        /// </summary>
        public Stream ReadFile(string filePath, long? timestamp, bool saveLocal, Func<Stream, Stream> convert = null)
        {
            string relativePath = SharedStorageHelper.ResolveFilePath(filePath, timestamp);
            string storagePath = Path.Combine(StorageRoot, relativePath);
            if (!File.Exists(storagePath))
            {
                return null;
            }
            Stream stream = File.OpenRead(storagePath);
            if (convert != null)
            {
                stream = convert(stream);
            }
            if (!saveLocal)
            {
                return stream;
            }
            string localPath = Path.Combine(LocalRoot, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            using (stream)
            using (FileStream localFile = File.Create(localPath))
            {
                stream.CopyTo(localFile);
            }
            return File.OpenRead(localPath);
        }

        /// <summary>
        /// Whether the shared storage holds the file (of that time stamp).
        /// </summary>
        public bool Exists(string filePath, long? timestamp)
        {
            return File.Exists(Path.Combine(StorageRoot, SharedStorageHelper.ResolveFilePath(filePath, timestamp)));
        }

        /// <summary>
        /// Writes the bytes as the file (of that time stamp) of the shared storage, and of this node's copies too
        /// when saveLocal.
        /// </summary>
        public void CreateFile(string filePath, byte[] content, long? timestamp, bool saveLocal)
        {
            string relativePath = SharedStorageHelper.ResolveFilePath(filePath, timestamp);
            foreach (string root in saveLocal ? new[] { StorageRoot, LocalRoot } : new[] { StorageRoot })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, relativePath)));
                File.WriteAllBytes(Path.Combine(root, relativePath), content);
            }
        }

        /// <summary>
        /// Writes the stream as the file of the shared storage, in place of the one there.
        /// </summary>
        public void CreateFile(string filePath, Stream stream)
        {
            string storagePath = Path.Combine(StorageRoot, SharedStorageHelper.ResolveFilePath(filePath, null));
            Directory.CreateDirectory(Path.GetDirectoryName(storagePath));
            using (FileStream file = File.Create(storagePath))
            {
                stream.CopyTo(file);
            }
        }

        /// <summary>
        /// Writes the stream as the file (of that timestamp) of the shared storage, unless one is there and
        /// overwrite is false; with saveLocal it is also kept as this node's local copy.
        /// </summary>
        public void CreateFile(string filePath, Stream stream, long? timestamp, bool saveLocal, bool overwrite = true)
        {
            string relativePath = SharedStorageHelper.ResolveFilePath(filePath, timestamp);
            string storagePath = Path.Combine(StorageRoot, relativePath);
            if (!overwrite && File.Exists(storagePath))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(storagePath));
            using (FileStream file = File.Create(storagePath))
            {
                stream.CopyTo(file);
            }
            if (saveLocal)
            {
                string localPath = Path.Combine(LocalRoot, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.Copy(storagePath, localPath, true);
            }
        }

        /// <summary>
        /// Deletes the file from the shared storage and this node's local copy.
        /// </summary>
        public void DeleteFile(string filePath)
        {
            DeleteFile(filePath, null, true);
        }

        /// <summary>
        /// Deletes the file (of that timestamp) from the shared storage, and this node's local copy too when
        /// deleteLocal.
        /// </summary>
        public void DeleteFile(string filePath, long? timestamp, bool deleteLocal)
        {
            string relativePath = SharedStorageHelper.ResolveFilePath(filePath, timestamp);
            File.Delete(Path.Combine(StorageRoot, relativePath));
            if (deleteLocal)
            {
                File.Delete(Path.Combine(LocalRoot, relativePath));
            }
        }
    }
}
