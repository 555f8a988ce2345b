namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 预览参数
    /// </summary>
    public class PreviewPara
    {
        /// <summary>
        /// 文件标识
        /// </summary>
        public int fileId { get; set; }

        /// <summary>
        /// 文件版本
        /// </summary>
        public int fileVerId { get; set; }

        /// <summary>
        /// 转换密钥
        /// </summary>
        public string convKey { get; set; }

        /// <summary>
        /// 转换类型
        /// </summary>
        public string convType { get; set; }

        /// <summary>
        /// 文件信息的地址
        /// </summary>
        public string fileUrl { get; set; }

        /// <summary>
        /// 基础地址
        /// </summary>
        public string baseUrl { get; set; }

        /// <summary>
        /// 控制器
        /// </summary>
        public string controller { get; set; }

        /// <summary>
        /// 当前查看文件版本
        /// </summary>
        public int atFileVerId { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string fileExtName { get; set; }

        /// <summary>
        /// 预览图片大小
        /// </summary>
        public string imageSize { get; set; }

        /// <summary>
        /// 父文件夹标识
        /// </summary>
        public int parentFolderId { get; set; }

        /// <summary>
        /// 文件最后版本
        /// </summary>
        public int fileLastVerId { get; set; }

        /// <summary>
        /// 文件最后版本标识字符串
        /// </summary>
        public string fileLastVerNumStr { get; set; }

        /// <summary>
        /// 有无打印权限
        /// </summary>
        public bool canPrint { get; set; }

        /// <summary>
        /// 有无预览权限
        /// </summary>
        public bool canPreview { get; set; }

        /// <summary>
        /// 有无编辑权限
        /// </summary>
        public bool canEdit { get; set; }

        /// <summary>
        /// 位置信息
        /// </summary>
        public string extData { get; set; }

        /// <summary>
        /// 转换状态
        /// </summary>
        public int conversionState { get; set; }

        /// <summary>
        /// 文件状态
        /// </summary>
        public int fileState { get; set; }

        /// <summary>
        /// Carries a token for the preview request; nothing in this type says how it is checked or
        /// where it comes from.
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// The preview code sent with the request, kept apart from shareCode.
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 分享码,公开分享和内部分享时才需要用
        /// </summary>
        public string shareCode { get; set; }

        /// <summary>
        /// 是否禁用拍照
        /// </summary>
        public bool DisablePhoto { get; set; }
    }

    /// <summary>
    /// 预览结果
    /// </summary>
    public class PreviewResult
    {
        /// <summary>
        /// 状态值
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string errorMsg { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public int errorCode { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public PreviewPara data { get; set; }
    }
}
