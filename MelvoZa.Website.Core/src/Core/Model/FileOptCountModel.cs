using System;

namespace MelvoZa.Website.Core.Model
{
    public class FileOptCountModel
    {
        public int FileId { get; set; }
        /// <summary>
        /// 修改次数
        /// </summary>
        public int UpdateCount { get; set; }
        /// <summary>
        /// 预览次数
        /// </summary>
        public int PreviewCount { get; set; }
        /// <summary>
        /// 下载次数
        /// </summary>
        public int DownloadCount { get; set; }
        /// <summary>
        /// 当前大小
        /// </summary>
        public long CurSize { get; set; }
        /// <summary>
        /// 版本总大小
        /// </summary>
        public long TotalSize { get; set; }
        /// <summary>
        /// 版本数量
        /// </summary>
        public int VerCount { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 创建者名称
        /// </summary>
        public string CreateOperator { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string LoginName { get; set; }
        /// <summary>
        /// 收藏数
        /// </summary>
        public int CollectCount { get; set; }
        /// <summary>
        /// 标签数
        /// </summary>
        public int TagCount { get; set; }
        /// <summary>
        /// 评论数
        /// </summary>
        public int CommentCount { set; get; }
        /// <summary>
        /// 导出数
        /// </summary>
        public int OutputCount { get; set; }
        /// <summary>
        /// 分享数
        /// </summary>
        public int ShareCount { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime FileCreateTime { get; set; }
    }
}
