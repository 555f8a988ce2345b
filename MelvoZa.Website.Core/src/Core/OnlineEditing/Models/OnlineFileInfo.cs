namespace MelvoZa.Website.Core.OnlineEditing.Models
{
    using MelvoZa.Document;

    public class OnlineFileInfo
    {
        public int FileId { get; set; }
        /// <summary>
        /// 父文件夹Id
        /// </summary>
        public int ParentFolderId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileExtName { get; set; }
        public int CurrentFileVerId { get; set; }
        public int FileLastVerId { get; set; }
        /// <summary>
        /// 文件状态: 
        /// FILE_NO_EDITOR = 1 大于 0而且是 1的倍数 编辑中(客户端正常关闭)
        /// FILE_NO_EDITOR_FAILED = 2 大于 0而且是 2的倍数 编辑中(客户端非正常关闭)
        /// </summary>
        public int FileState { get; set; }
        public long FileLastSize { get; set; }
        public int FileCreateOperator { get; set; }
        public int FileModifyOperator { get; set; }
        public string FileRemark { get; set; }
        /// <summary>
        /// 是否是历史版本
        /// </summary>
        public bool IsHistoryVer { get; set; }
        /// <summary>
        /// 是否可以预览
        /// </summary>
        public bool CanPreview { get; set; }
        /// <summary>
        /// 是否可以打印
        /// </summary>
        public bool CanPrint { get; set; }
        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public bool CanEdit { get; set; }
        /// <summary>
        /// 分享链接的访问码
        /// </summary>
        public string ShareCode { get; set; }
        /// <summary>
        /// 发布链接的访问码
        /// </summary>
        public string PublishCode { get; set; }
    }
}
