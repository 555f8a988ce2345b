/*
 * Plain serializable record describing one patch package: its version values, download location,
 * time and checksum, with the file length held as a string.
 */
using System;

namespace MelvoZa.Website.Core.Model
{
    /// <summary>
    /// 锁定接口中的差异包模型
    /// </summary>
    [Serializable]
    public class ExtEditVerModel
    {
        public string VerNumber { get; set; }
        public int VerIndex { get; set; }
        public string PatchName { get; set; }
        public string PatchUrl { get; set; }
        public DateTime VersionTime { get; set; }
        public string PatchFileMd5 { get; set; }
        public string PatchFileLength { get; set; }
    }
}
