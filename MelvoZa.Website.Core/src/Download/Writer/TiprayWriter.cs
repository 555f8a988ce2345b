using System;
using System.IO;
using MelvoZa.Downloader.Model;
using MelvoZa.Encryption;

namespace MelvoZa.Website.Download.Writer
{
    /// <summary>
    /// Writes files protected by the Tipray encryption engine.
    /// </summary>
    public class TiprayWriter : WriterBase
    {
        public override bool WriteData(Stream stream, Stream outputStream, string fileName, string contentType, DownloadDocInfo downloadDocInfo, EncryptedEngine encryptedEngine)
        {
            throw new NotImplementedException();
        }
    }
}
