/*
 * Holds file version rules as plain settable properties: overlay behaviour, automatic deletion and
 * publishing flags, main and sub version counts, approval, metadata versioning, version type and
 * check-out. ConvertFrom builds one from the document library's IVersionStrategy, setting every
 * property from it. VersionStrategyResult wraps an instance with the shared result code and
 * message.
 */
using MelvoZa.Document;

namespace MelvoZa.Website.Core.Model.VDriveModels.Version
{
    /// <summary>
    /// Counts such as MainVersionCount and SubVersionCount are plain ints with no range check in
    /// this class.
    /// </summary>
    public class FileVersionStrategy
    {
        /// <summary>
        ///     覆盖策略：0覆盖锁定文件失败；1覆盖锁定文件时引起该文件的签出被清除
        /// </summary>
        public int OverlayStrategy { set; get; }

        /// <summary>
        ///     是否自动删除主版本
        /// </summary>
        public bool AutoDelOldVers { set; get; }

        /// <summary>
        ///     自动删除次版本
        /// </summary>
        public bool AutoDelSubVer { set; get; }

        /// <summary>
        ///     自动删除版本
        /// </summary>
        public bool AutoDelVer { set; get; }

        /// <summary>
        ///     自动发布新文件
        /// </summary>
        public bool AutoPubNewFile { set; get; }

        /// <summary>
        ///     主版本数量
        /// </summary>
        public int MainVersionCount { set; get; }

        /// <summary>
        ///     是否需要审核
        /// </summary>
        public bool NeedApprove { set; get; }

        /// <summary>
        ///     是否启用元数据版本
        /// </summary>
        public bool StrategyEnableMetaVer { set; get; }

        /// <summary>
        ///     次版本数量
        /// </summary>
        public int SubVersionCount { set; get; }

        /// <summary>
        ///     是否致能独立版本号或者基本版本升级策略
        /// </summary>
        public int VersionType { set; get; }

        /// <summary>
        ///     是否启用签出功能
        /// </summary>
        public bool VerStrategyCheckOut { set; get; }

        /// <summary>
        ///     目录策略转换
        /// </summary>
        /// <param name="versionStrategy">  </param>
        /// <returns></returns>
        private static FileVersionStrategy ConvertFrom(IVersionStrategy versionStrategy)
        {
            // Reads members of versionStrategy directly, so a null argument throws
            // NullReferenceException. Each call returns a new object.
            return new FileVersionStrategy
            {
                AutoDelOldVers = versionStrategy.AutoDelOldVers,
                AutoDelSubVer = versionStrategy.AutoDelOldVers,
                AutoDelVer = versionStrategy.AutoDelOldVers,
                AutoPubNewFile = versionStrategy.AutoDelOldVers,
                MainVersionCount = versionStrategy.MainVersionCount,
                NeedApprove = versionStrategy.NeedApprove,
                StrategyEnableMetaVer = versionStrategy.StrategyEnableMetaVer,
                SubVersionCount = versionStrategy.SubVersionCount,
                VersionType = versionStrategy.VersionType,
                VerStrategyCheckOut = versionStrategy.VerStrategyCheckOut,
                OverlayStrategy = versionStrategy.OverlayStrategy
            };
        }
    }
}
