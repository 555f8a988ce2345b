using System;
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model
{
    /// <summary>
    /// 文件操作相关数据
    /// </summary>
    public class FileAndFolderPublish
    {
        /// <summary>
        /// 当Puhlish_Type为1则为发布文件，当Puhlish_Type为2则为发布文件夹
        /// </summary>
        public int Puhlish_Type { get; set; }
        /// <summary>
        /// 发布文件code
        /// </summary>
        public string Publish_Code { get; set; }
        /// <summary>
        /// 发布文件id列表
        /// </summary>
        public List<int> FileIdList { get; set; }
        /// <summary>
        /// 发布文件夹id
        /// </summary>
        public int FolderId { get; set; }
        /// <summary>
        /// 文件发布名称
        /// </summary>
        public string Publish_Name { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 发布授权类型
        /// </summary>
        public int PublishAuthType { get; set; }
        /// <summary>
        ///发布起始时间
        /// </summary>
        public DateTime Publish_BeginTime { get; set; }
        /// <summary>
        /// 发布终止时间
        /// </summary>
        public DateTime Publish_EndTime { get; set; }
        /// <summary>
        /// 发布权限
        /// </summary>
        public int Publish_Permission { get; set; }
        /// <summary>
        /// 发布密码
        /// </summary>
        public string Publish_Password { get; set; }
        /// <summary>
        /// 是否递归发布
        /// </summary>
        public bool Publish_Recursive { get; set; }
        /// <summary>
        ///发布拒绝文件夹id集合 
        /// </summary>
        public string Publish_RefuseFolderIds { get; set; }
        /// <summary>
        /// 发布拒绝文件id集合
        /// </summary>
        public string Publish_RefuseFileIds { get; set; }
        /// <summary>
        /// 发布状态
        /// </summary>
        public int Publish_State { get; set; }
        /// <summary>
        /// 文件发布备注
        /// </summary>
        public string Publish_Remark { get; set; }
        /// <summary>
        /// 下载次数
        /// </summary>
        public int Publish_DownLoadTime { get; set; }
        /// <summary>
        /// 预览次数
        /// </summary>
        public int Publish_PreviewTimes { get; set; }
    }
}
