using System;
using System.IO;

namespace MelvoZa.Services
{
    /// <summary>
    /// The shared storage folder on the local disk.
    /// </summary>
    public partial interface ISharedStorageProvider
    {
        bool ExistsLocalFile(string filePath, long? timestamp = null);

        string GetDiskFilePath(string filePath);

        Stream ReadFile(string filePath, long? timestamp, bool saveLocal, Func<Stream, Stream> convert = null);

        bool Exists(string filePath, long? timestamp);

        void CreateFile(string filePath, byte[] content, long? timestamp, bool saveLocal);

        void CreateFile(string filePath, Stream stream);

        void CreateFile(string filePath, Stream stream, long? timestamp, bool saveLocal, bool overwrite = true);

        void DeleteFile(string filePath);

        void DeleteFile(string filePath, long? timestamp, bool deleteLocal);
    }
}
