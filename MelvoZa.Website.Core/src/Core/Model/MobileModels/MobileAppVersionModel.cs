using System;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// Marked serializable so the runtime's field-based serializers accept it. Every property is
    /// auto-implemented, so renaming one also changes the stored backing-field name.
    /// </summary>
    [Serializable]
    public class MobileAppVersionModel
    {
        public int VerIndex { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string VerNumber { get; set; }
        /// <summary>
        /// 补丁号
        /// </summary>
        public string VerPatchName { get; set; }
        /// <summary> 
        /// 补丁下载地址
        /// </summary> 
        public string VerPatchUrl { get; set; }
        /// <summary>
        /// 32位或者64位
        /// </summary>
        public string VerBit { get; set; }
        /// <summary>
        /// 是否强制更新1-是，0-否
        /// </summary> 
        public int VerLevel { get; set; }
        /// <summary>
        /// 更新说明
        /// </summary>
        public string VerDescription { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime VerTime { get; set; }
        public int VerStatus { get; set; }
    }
}
