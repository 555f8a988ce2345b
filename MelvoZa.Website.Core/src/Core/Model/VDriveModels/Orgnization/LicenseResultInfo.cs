using System;

namespace MelvoZa.Website.Core.Model.VDriveModels.Orgnization
{
    /// <summary>
    /// Licence check result. VerifiedOk reports whether validation passed, and the remaining fields
    /// describe what the licence grants.
    /// </summary>
    public class LicenseResultInfo : ResultInfo
    {
        /// <summary>
        ///     是否算法校验通过 非法校验验证失败的原因
        /// </summary>
        public bool VerifiedOk { get; set; }

        /// <summary>
        ///     客户名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        ///     授权客户名
        /// </summary>
        public string InstanceName { get; set; }

        /// <summary>
        ///     授权序列码
        /// </summary>
        public string Sn { get; set; }

        /// <summary>
        ///     本机机器码
        /// </summary>
        public string MachineCode { get; set; }

        /// <summary>
        ///     授权到期时间
        /// </summary>
        public DateTime ExpiredTime { get; set; }

        /// <summary>
        ///     授权最大用户数
        /// </summary>
        public int MaxUsers { get; set; }

        /// <summary>
        ///     授权最大在线用户数
        /// </summary>
        public int MaxSignedInUsers { get; set; }

        /// <summary>
        ///     是否允许并发登陆
        /// </summary>
        public bool AllowSimulSignIn { get; set; }

        /// <summary>
        ///     授权最大文件大小
        /// </summary>
        public long MaxFileSize { get; set; }

        /// <summary>
        ///     授权最大空间
        /// </summary>
        public long MaxSpaces { get; set; }

        /// <summary>
        ///     授权最大存储服务器数量
        /// </summary>
        public int MaxStorageServers { get; set; }

        /// <summary>
        ///     授权最大区域服务器数量
        /// </summary>
        public int MaxRegionServers { get; set; }

        /// <summary>
        ///     授权产品模块
        /// </summary>
        public string EnabledModules { get; set; }

        /// <summary>
        ///     产品系列
        /// </summary>
        public string ProductSeries { get; set; }

        /// <summary>
        ///     产品类型
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        ///     是否是试用license
        /// </summary>
        public bool IsFree { get; set; }
    }
}
