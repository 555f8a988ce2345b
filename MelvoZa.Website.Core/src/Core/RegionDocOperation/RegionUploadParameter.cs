using System;

namespace MelvoZa.Website.Core.RegionDocOperation
{
	/// <summary>
	/// 上传的参数 
	/// </summary>
    public class RegionUploadParameter
	{
		#region 上传用参数
		/// <summary>
		/// 类型
		/// </summary>
		public string ContentType { get; set; }

		/// <summary>
		/// 文件夹ID
		/// </summary>
		public int FolderId { get; set; }

		/// <summary>
		/// 全路径
		/// </summary>
		public string FullPath { get; set; }

		/// <summary>
		/// 文件大小
		/// </summary>
		public long FileSize { get; set; }

		/// <summary>
		/// 文件名
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// 文件备注
		/// </summary>
		public string FileRemark { get; set; }

		/// <summary>
		/// 策略
		/// </summary>
		public string Strategy { get; set; }
		/// <summary>
		/// 从文档树传入的编码 
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// 最后一次修改时间
		/// </summary>
		public DateTime LastModifiedDate { get; set; }
        /// <summary>
        /// 同名文件是否修改
        /// </summary>
        public int ConflictFile { get; set; }
		#endregion
	}
}
