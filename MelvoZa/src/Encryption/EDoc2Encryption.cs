using System;

namespace MelvoZa.Encryption
{
    /// <summary>
    /// The encryption of a file version in a region: the file's state and where its encryption stands.
    /// </summary>
    public class EDoc2Encryption
    {
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public int FileState { get; set; }

        public int EncryptState { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
