/*
 * Describes one patch release with string fields for version, name, URL, description and date,
 * plus an int level. A list of string dictionaries holds relay servers.
 */
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Version
{
    public class VDriveVersionModel
    {
        public string VerNumber { set; get; } //版本号

        public string PatchName { set; get; } //补丁包名称
        public string PatchUrl { set; get; } //补丁包路径
        public int Level { set; get; } //升级等级
        public string Description { set; get; } //补丁包描述
        public string VersionDate { set; get; } //补丁包发布日期

        public List<Dictionary<string, string>>
            IpList { set; get; } //KeyValues<中转服务器ip地址,中转服务器端口>,下同；
    }
}
