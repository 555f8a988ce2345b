/*
 * Carries VDriveVersionModel's patch fields without the server list, plus a Stream for file
 * content and a StrategyId string, on the shared result.
 */
using System.IO;

namespace MelvoZa.Website.Core.Model.VDriveModels.Version
{
    public class VDriveVersionResultInfo : ResultInfo
    {
        public string VerNumber { set; get; } //版本号
        public string PatchName { set; get; } //补丁包名称
        public string PatchUrl { set; get; } //补丁包路径
        public int Level { set; get; } //升级等级
        public string Description { set; get; } //补丁包描述
        public string VersionDate { set; get; } //补丁包发布日期
        public Stream FileStream { set; get; } //文件流
        public string StrategyId { set; get; } //策略是否输出成功标示
    }
}
