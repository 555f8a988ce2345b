using Newtonsoft.Json;
using System;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    /// <summary>
    /// 删除文档请求
    /// </summary>
    [Serializable]
    internal class RecoveryDocRequest
    {
        /// <summary>
        /// 区域ID
        /// </summary>
        [JsonProperty("regionId")]
        internal int RegionId { get; set; }

        /// <summary>
        /// 文件夹ID
        /// </summary>
        [JsonProperty("folderId")]
        internal int FolderId { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("fileName")]
        internal string FileName { get; set; }

        /// <summary>
        /// 文件全路径
        /// </summary>
        [JsonProperty("fullPath")]
        internal string FullPath { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("size")]
        internal long Size { get; set; }
    }
}
