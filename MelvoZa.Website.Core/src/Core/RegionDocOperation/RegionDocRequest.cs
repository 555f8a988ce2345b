/*
 * JSON request describing a document to create in a region: target folder, referenced or shared
 * file, name, path, size, remark, attach type and master file, strategy, tree code, MD5 values for
 * instant upload, creation mode and conflict handling. The members are internal, but
 * Newtonsoft.Json still reads and writes them because each carries JsonProperty. IsUpdate has no
 * attribute, so it stays out of the JSON.
 */
using Newtonsoft.Json;
using System;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    /// <summary>
    /// 创建文档请求
    /// </summary>
    [Serializable]
    internal class RegionDocRequest
    {
        /// <summary>
        /// 外链文件所在的文件夹ID
        /// </summary>
        [JsonProperty("folderId")]
        internal int FolderId { get; set; }

        /// <summary>
        /// 引用文件ID
        /// </summary>
        [JsonProperty("fileId")]
        internal int FileId { get; set; }

        /// <summary>
        /// 分享文件ID
        /// </summary>
        [JsonProperty("shareId")]
        internal int ShareId { get; set; }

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

        /// <summary>
        /// 文件备注
        /// </summary>
        [JsonProperty("fileRemark")]
        internal string FileRemark { get; set; }

        /// <summary>
        /// 外链类型
        /// </summary>
        [JsonProperty("attachType")]
        internal int AttachType { get; set; }

        /// <summary>
        /// 策略
        /// </summary>
        [JsonProperty("strategy")]
        internal string Strategy { get; set; }

        /// <summary>
        /// 附件类型主件文件id
        /// </summary>
        [JsonProperty("masterFileId")]
        internal int MasterFileId { get; set; }

        /// <summary>
        /// 从文档树传入的编码 
        /// </summary>
        [JsonProperty("code")]
        internal string Code { get; set; }

        /// <summary>
        /// 文件头部MD5，用于秒传接口获取文件首地址
        /// </summary>
        [JsonProperty("headMd5")]
        internal string HeadMd5 { get; set; }

        /// <summary>
        /// 文件MD5，用于秒传接口
        /// </summary>
        [JsonProperty("fileMd5")]
        internal string FileMd5 { get; set; }

        /// <summary>
        /// 文件创建类型
        /// </summary>
        [JsonProperty("fileModel")]
        internal string FileModel { get; set; }

        /// <summary>
        /// 修改类型
        /// </summary>
        [JsonProperty("lastModifiedDate")]
        internal DateTime? LastModifiedDate { get; set; }

        /// <summary>
        /// 是否简入口调用
        /// </summary>
        [JsonProperty("RFile")]
        internal bool RFile { get; set; }


        /// <summary>
        /// Serialized as sourceFileVerId; it stays 0 when the JSON omits it.
        /// </summary>
        [JsonProperty("sourceFileVerId")]
        internal int SourceFileVerId { get; set; }

        /// <summary>
        /// 同名文件是否修改
        /// </summary>
        [JsonProperty("conflictfile")]
        internal int ConflictFile { get; set; }

        /// <summary>
        /// Serialized as updateByFileVerId; it stays 0 when absent.
        /// </summary>
        [JsonProperty("updateByFileVerId")]
        internal int UpdateByFileVerId { get; set; }


        internal bool IsUpdate
        {
            get
            {
                // FileModel is lowercased before the comparison, so Update and UPDATE also count.
                // FileModel must be set before this is read, because a null value throws.
                return FileModel.ToLower() == "update";
            }
        }
    }
}
