using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A client package offered for download, with its picture.
    /// </summary>
    public class EDoc2UpdatedVersion
    {
        public byte[] Image { get; set; }

        public string VersionId { get; set; }

        /// <summary>
        /// The kind of client (as in ProudctType).
        /// </summary>
        public int ClientType { get; set; }

        public string VersionNumber { get; set; }

        public DateTime ReleaseTime { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// The package's file name in the client packages folder.
        /// </summary>
        public string FileName { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>
        /// How pressing the upgrade is (from the upgrading strategy that offers it).
        /// </summary>
        public int Level { get; set; }

        public string strategyid { get; set; }
    }
}
